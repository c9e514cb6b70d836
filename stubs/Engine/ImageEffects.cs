// Stand-in for the Standard Assets camera effect NoiseAndScratches: a plain component that draws nothing.
namespace UnityStandardAssets.ImageEffects
{
    public class NoiseAndScratches : UnityEngine.MonoBehaviour { }
}
