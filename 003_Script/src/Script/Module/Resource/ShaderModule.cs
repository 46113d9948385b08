/*
 * Looks up the custom line and fill shaders by name; Shader.Find returns null if a shader is not
 * included in the build.
 */
using UnityEngine;

namespace Script.Module.Resource
{
    public static class ShaderModule
    {
        public static Shader GetLineShader()
        {
            return Shader.Find("Custom/LineShader");
        }

        public static Shader GetFillShader()
        {
            return Shader.Find("Custom/SimpleColorFillShader");
        }

    }
}
