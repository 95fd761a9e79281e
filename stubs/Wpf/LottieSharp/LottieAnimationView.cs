// Stand-in for LottieSharp (not served by any registry): the animation view. No Lottie renderer can
// be had, so it holds the animation it is given and draws nothing.
using System.Threading.Tasks;
using System.Windows;

namespace LottieSharp
{
    public class LottieAnimationView : FrameworkElement
    {
        public string AnimationJson { get; private set; }

        public Task SetAnimationFromJsonAsync(string json, string cacheKey)
        {
            AnimationJson = json;
            return Task.CompletedTask;
        }
    }
}

namespace LottieSharp.Utils
{
    public static class AnimationCache
    {
    }
}
