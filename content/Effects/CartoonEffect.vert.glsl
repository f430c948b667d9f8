// CartoonEffect vertex shader, shared by the Toon and NormalDepth techniques.
// GLSL for MonoGame's OpenGL backend (no #version: GLSL 1.10, as MonoGame's own shaders).
//
// vs_uniforms_vec4 holds the effect's matrices; each XNA matrix takes four registers,
// one per column (MonoGame stores matrix parameters transposed), so "v * mat4(c0..c3)"
// is XNA's row-vector product v * M:
//   [0..3] World   [4..7] View   [8..11] Projection
// Attributes: vs_v0 Position, vs_v1 Normal, vs_v2 TextureCoordinate0.
// Varyings:   vTexCoord0 texture coordinate, vTexCoord1 world normal,
//             vTexCoord2 world position, vTexCoord3 view normal (xyz) and view distance (w).

#ifdef GL_ES
precision highp float;
precision mediump int;
#endif

uniform vec4 vs_uniforms_vec4[12];
uniform vec4 posFixup;

attribute vec4 vs_v0;
attribute vec4 vs_v1;
attribute vec4 vs_v2;

varying vec4 vTexCoord0;
varying vec4 vTexCoord1;
varying vec4 vTexCoord2;
varying vec4 vTexCoord3;

void main()
{
    mat4 world = mat4(vs_uniforms_vec4[0], vs_uniforms_vec4[1], vs_uniforms_vec4[2], vs_uniforms_vec4[3]);
    mat4 view = mat4(vs_uniforms_vec4[4], vs_uniforms_vec4[5], vs_uniforms_vec4[6], vs_uniforms_vec4[7]);
    mat4 projection = mat4(vs_uniforms_vec4[8], vs_uniforms_vec4[9], vs_uniforms_vec4[10], vs_uniforms_vec4[11]);

    vec4 worldPosition = vs_v0 * world;
    vec4 viewPosition = worldPosition * view;
    gl_Position = viewPosition * projection;

    vec3 worldNormal = (vec4(vs_v1.xyz, 0.0) * world).xyz;
    vec3 viewNormal = (vec4(worldNormal, 0.0) * view).xyz;

    vTexCoord0 = vec4(vs_v2.xy, 0.0, 0.0);
    vTexCoord1 = vec4(worldNormal, 0.0);
    vTexCoord2 = worldPosition;
    vTexCoord3 = vec4(viewNormal, -viewPosition.z);

    // MonoGame's Direct3D-to-OpenGL fix-up (render target flip, half pixel, depth range).
    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
