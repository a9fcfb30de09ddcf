/*
 * Joins an exception's message and each inner exception's message after a fixed prefix, separating
 * them with a colon and a full-width space, then trims the trailing separator.
 */
using System;
using System.Text;
namespace ZenriVik
{
    public class MessagePub
    {
        public static string GetMessage(System.Exception ex)
        {
            StringBuilder sb = new StringBuilder("提示：");
            for (Exception inner = ex; inner != null; inner = inner.InnerException)
            {
                sb.Append(inner.Message + ":　");
            }
            sb.Length -= 2;
            return sb.ToString();
        }
    }
}
