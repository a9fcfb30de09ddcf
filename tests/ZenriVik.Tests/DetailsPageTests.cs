/*
 * Drives the wallpaper details page end to end. Each test launches through PhoneFixture, opens the
 * page by tapping the second new item on the home page, and then reads the screen and the page's
 * model. The two saving tests point PHONE_PICTURES, which MediaLibrary.PictureFolder reads on
 * every call, at a folder of their own. They clear it afterwards, so later tests fall back to the
 * temp folder.
 */
using System;
using System.IO;
using Phone;
using Xunit;
using ZenriVik.Models;
using ZenriVik.Pages;

namespace ZenriVik.Tests
{
    public class DetailsPageTests
    {
        /// <summary>
        /// The screen line of the only details entry: its index in brackets, then its fields joined
        /// by " | ".
        /// </summary>
        const string Lighthouse = "  [0] image: http://www.wallpaper-site.example/Images/blue.png | text: 灯塔 | text: 800x480 | text: 海洋 | text: 2011-06-23 10:00:00";

        /// <summary>
        /// Index 1 of the new items list opens this entry; the cast fails the test if the tap lands
        /// on any other page.
        /// </summary>
        static DetailsPage OpenLighthouse()
        {
            PhoneFixture.Launch();
            Device.Tap("ListBoxNewItems", 1);
            return (DetailsPage)Device.Page;
        }

        [Fact]
        public void An_item_shows_its_details_and_the_handed_over_title()
        {
            OpenLighthouse();

            Assert.Equal("灯塔", Device.Find<System.Windows.Controls.TextBlock>("PageTitle").Text);
            Assert.Equal(new[] { Lighthouse }, PhoneFixture.Entries("ListBoxDetailsItem"));
        }

        [Fact]
        public void Info_shows_the_details_and_closing_it_reloads_them_once()
        {
            DetailsPage page = OpenLighthouse();
            ItemModel before = page.ItemViewModel.DetailItem[0];

            Device.AppBar("信息");
            Assert.Equal("壁纸信息", Device.Prompt.Title);
            Assert.Equal("  [0] text: 灯塔 | text: 800x480 | text: 海洋 | text: 2011-06-23 10:00:00", PhoneFixture.Entries("ListBoxAbout")[0]);
            Device.Ok();

            Assert.Null(Device.Prompt);
            // A new model object shows the details were fetched again, and the single entry shows
            // the reload replaced them instead of adding to them.
            Assert.NotSame(before, page.ItemViewModel.DetailItem[0]);
            Assert.Equal(new[] { Lighthouse }, PhoneFixture.Entries("ListBoxDetailsItem"));
        }

        [Fact]
        public void Shown_again_the_details_stay_once_and_back_and_home_leave()
        {
            OpenLighthouse();

            Device.AppBar("首页");
            Assert.IsType<MainPage>(Device.Page);
            // Back returns to the same details page; neither coming back nor deactivating and
            // activating may add the entry a second time.
            Device.Back();
            Assert.Equal(new[] { Lighthouse }, PhoneFixture.Entries("ListBoxDetailsItem"));
            Device.Deactivate();
            Device.Activate();
            Assert.Equal(new[] { Lighthouse }, PhoneFixture.Entries("ListBoxDetailsItem"));
            Device.AppBar("返回");
            Assert.IsType<MainPage>(Device.Page);
        }

        [Fact]
        public void Save_writes_a_jpeg_of_the_content_panel_then_the_chooser_completes()
        {
            string folder = Path.Combine(Path.GetTempPath(), "zenrivik-pictures-" + Guid.NewGuid());
            // A fresh folder per run, so a picture left by an earlier run cannot pass the checks.
            Environment.SetEnvironmentVariable("PHONE_PICTURES", folder);
            try
            {
                OpenLighthouse();
                Device.AppBar("保存");

                string file = Path.Combine(folder, "MediaLibraryImage.jpg");
                // Identify reads only the header, giving the format and size without decoding the
                // pixels.
                SixLabors.ImageSharp.IImageInfo info = SixLabors.ImageSharp.Image.Identify(File.ReadAllBytes(file), out SixLabors.ImageSharp.Formats.IImageFormat format);
                Assert.Equal("JPEG", format.Name);
                Assert.Equal((456, 800), (info.Width, info.Height));
                Assert.Equal(new[] { "完成: 已经保存到您手机的媒体库！" }, Device.Messages);
                Assert.Equal(file, Device.PhotoChosen);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_PICTURES", null);
            }
        }

        [Fact]
        public void Where_saving_fails_the_error_message_shows()
        {
            string blocker = Path.GetTempFileName();
            // A file stands where the folder's parent should be, so Directory.CreateDirectory in
            // SavePicture throws and the app's error path runs.
            Environment.SetEnvironmentVariable("PHONE_PICTURES", Path.Combine(blocker, "pictures"));
            try
            {
                OpenLighthouse();
                Device.AppBar("保存");

                Assert.Equal(new[] { "Cannot save: There was an error. Please disconnect your phone from the computer before saving." }, Device.Messages);
                // The chooser is not completed when saving fails.
                Assert.Null(Device.PhotoChosen);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_PICTURES", null);
                File.Delete(blocker);
            }
        }
    }
}
