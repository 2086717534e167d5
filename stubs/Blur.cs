// Stand-in for the standard assets' blur camera effect: a plain component; nothing is blurred.
namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : UnityEngine.MonoBehaviour
    {
        public int downsample = 1;
        public float blurSize = 3f;
    }
}
