// CartoonEffect pixel shader of the Toon technique: the texture (or a flat colour when
// TextureEnabled is false) in a few flat shades of one directional light, blended toward
// a fog colour when UseFog is not 0.
//
// ps_uniforms_vec4, one register per parameter:
//   [0].x UseFog  [1].x FogNear  [2].x FogFar  [3].x FogHeight  [4].x FogBottom
//   [5].xyz PlayerPosition  [6].x TextureEnabled
// Sampler ps_s0: the Texture parameter, texture slot 0.

#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform vec4 ps_uniforms_vec4[7];
uniform sampler2D ps_s0;

varying vec4 vTexCoord0;
varying vec4 vTexCoord1;
varying vec4 vTexCoord2;

#define UseFog ps_uniforms_vec4[0].x
#define FogNear ps_uniforms_vec4[1].x
#define FogFar ps_uniforms_vec4[2].x
#define FogHeight ps_uniforms_vec4[3].x
#define FogBottom ps_uniforms_vec4[4].x
#define PlayerPosition ps_uniforms_vec4[5].xyz
#define TextureEnabled ps_uniforms_vec4[6].x

const vec3 LightDirection = vec3(0.4, 0.85, 0.35);
const vec4 FlatColor = vec4(0.75, 0.75, 0.75, 1.0);
const vec3 FogColor = vec3(0.7, 0.72, 0.75);

void main()
{
    vec4 color = FlatColor;
    if (TextureEnabled != 0.0)
    {
        color = texture2D(ps_s0, vTexCoord0.xy);
    }

    // Four flat shades instead of a smooth falloff.
    float light = dot(normalize(vTexCoord1.xyz), normalize(LightDirection));
    float shade = 0.5 + 0.12 * step(-0.2, light) + 0.18 * step(0.2, light) + 0.2 * step(0.6, light);
    color.rgb *= shade;

    if (UseFog != 0.0)
    {
        // Fog grows with the distance from the player between FogNear and FogFar, and thins
        // out with height from FogBottom up to FogHeight.
        float distanceFog = clamp((distance(vTexCoord2.xyz, PlayerPosition) - FogNear) / max(FogFar - FogNear, 1.0), 0.0, 1.0);
        float heightFade = clamp((vTexCoord2.y - FogBottom) / max(FogHeight - FogBottom, 1.0), 0.0, 1.0);
        color.rgb = mix(color.rgb, FogColor, distanceFog * (1.0 - heightFade));
    }

    gl_FragColor = color;
}
