/*
 * Caches one material per shader name, creating it on first request, and destroys all cached
 * materials on Dispose.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.PostProcessing
{
    public sealed class MaterialFactory : IDisposable
    {
        Dictionary<string, Material> m_Materials;

        public MaterialFactory()
        {
            m_Materials = new Dictionary<string, Material>();
        }

        public Material Get(string shaderName)
        {
            Material material;

            if (!m_Materials.TryGetValue(shaderName, out material))
            {
                var shader = Shader.Find(shaderName);
                
                // When Shader.Find fails an ArgumentException is thrown, so a missing shader shows
                // up at request time.
                if (shader == null)
                    throw new ArgumentException(string.Format("Shader not found ({0})", shaderName));

                // The name uses the text after the last slash, so "Hidden/Post FX/Bloom" becomes
                // "PostFX - Bloom"; DontSave keeps the material out of saved scenes.
                material = new Material(shader)
                {
                    name = string.Format("PostFX - {0}", shaderName.Substring(shaderName.LastIndexOf("/") + 1)),
                    hideFlags = HideFlags.DontSave
                };

                m_Materials.Add(shaderName, material);
            }

            return material;
        }

        public void Dispose()
        {
            foreach (var material in m_Materials.Values)
                GraphicsUtils.Destroy(material);

            // Clearing the dictionary after destroying the materials means a later Get builds
            // fresh ones.
            m_Materials.Clear();
        }
    }
}
