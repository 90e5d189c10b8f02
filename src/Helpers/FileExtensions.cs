using System;

namespace Talnodex.Eta.Helpers
{
    public static class FileExtensions
    {
        /// <summary>
        /// The icon shown for a file with this extension.
        /// </summary>
        public static string DefaultIcon(string extension)
        {
            switch (extension?.ToLowerInvariant())
            {
                case ".pdf":
                    return "ic_pdf";
                case ".xlsx":
                    return "ic_xlsx";
                default:
                    return "ic_file";
            }
        }

        public static bool IsPdf(this string extension)
        {
            return string.Equals(extension, ".pdf", StringComparison.OrdinalIgnoreCase);
        }
    }
}
