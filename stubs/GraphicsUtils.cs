// Stand-in for the one member of Unity's post-processing package that MaterialFactory calls.
namespace UnityEngine.PostProcessing
{
    public static class GraphicsUtils
    {
        /// <summary>Destroys the object it is given, when there is one.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null)
                Object.Destroy(obj);
        }
    }
}
