// Stands in for Unity's engine: UnityEngine.Rendering, which the scripts name but use nothing from.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
