/*
 * Treats each shader feature as a pair of global keywords, PREFIX_ON and PREFIX_OFF, and keeps
 * exactly one of the two enabled after every set.
 */
using UnityEngine;

namespace Zenlevel.HOG
{
    public static class GraphicsUtil
    {
        public static void SetGlobalShaderKeywordState(bool state, string keywordPrefix)
        {
            if (state)
            {
                Shader.DisableKeyword(keywordPrefix + "_OFF");
                Shader.EnableKeyword(keywordPrefix + "_ON");
            }
            else
            {
                Shader.DisableKeyword(keywordPrefix + "_ON");
                Shader.EnableKeyword(keywordPrefix + "_OFF");
            }
        }

        /// <summary>
        /// Reads only the _ON keyword, so a prefix that was never set reports false.
        /// </summary>
        public static bool GetGlobalShaderKeywordState(string keywordPrefix)
        {
            return Shader.IsKeywordEnabled(keywordPrefix + "_ON");
        }
    }
}
