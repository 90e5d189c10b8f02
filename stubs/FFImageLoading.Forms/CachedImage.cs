// Stand-in for FFImageLoading.Forms (not served here): CachedImage as a plain Image.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public bool DownsampleToViewSize { get; set; }

        public bool FadeAnimationEnabled { get; set; }
    }
}
