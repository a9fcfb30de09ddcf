// Stand-in of XNA's Microsoft.Xna.Framework (Game, whose Exit closes the app) and
// Microsoft.Xna.Framework.Media (MediaLibrary, which saves into the phone's picture folder).
using System;
using System.IO;

namespace Microsoft.Xna.Framework
{
    public class Game
    {
        /// <summary>Closes the app: Closing, then Application.Exit; the phone then ends.</summary>
        public void Exit()
        {
            global::Phone.Device.Close();
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public class MediaLibrary
    {
        /// <summary>The phone's picture folder: the setting PHONE_PICTURES, else under the temp folder.</summary>
        public static string PictureFolder
        {
            get { return Environment.GetEnvironmentVariable("PHONE_PICTURES") ?? Path.Combine(Path.GetTempPath(), "phone-pictures"); }
        }

        public void SavePicture(string name, Stream source)
        {
            Directory.CreateDirectory(PictureFolder);
            using (FileStream file = File.Create(Path.Combine(PictureFolder, name)))
            {
                source.CopyTo(file);
            }
        }
    }
}
