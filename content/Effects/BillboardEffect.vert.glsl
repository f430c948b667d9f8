// BillboardEffect vertex shader of the HardwareInstancing technique.
// Stream 0 is the billboard quad, stream 1 one world matrix per instance, its four rows in
// BlendWeight0..3 (ClassicGameplayScreen.instanceVertexDeclaration).
//
// vs_uniforms_vec4, four registers (matrix columns) per matrix:
//   [0..3] World (the mesh's bone)   [4..7] View   [8..11] Projection
// Attributes: vs_v0 Position, vs_v1 TextureCoordinate0, vs_v2..vs_v5 BlendWeight0..3.
// Varyings:   vTexCoord0 texture coordinate.

#ifdef GL_ES
precision highp float;
precision mediump int;
#endif

uniform vec4 vs_uniforms_vec4[12];
uniform vec4 posFixup;

attribute vec4 vs_v0;
attribute vec4 vs_v1;
attribute vec4 vs_v2;
attribute vec4 vs_v3;
attribute vec4 vs_v4;
attribute vec4 vs_v5;

varying vec4 vTexCoord0;

void main()
{
    mat4 world = mat4(vs_uniforms_vec4[0], vs_uniforms_vec4[1], vs_uniforms_vec4[2], vs_uniforms_vec4[3]);
    mat4 view = mat4(vs_uniforms_vec4[4], vs_uniforms_vec4[5], vs_uniforms_vec4[6], vs_uniforms_vec4[7]);
    mat4 projection = mat4(vs_uniforms_vec4[8], vs_uniforms_vec4[9], vs_uniforms_vec4[10], vs_uniforms_vec4[11]);

    // The instance rows as matrix columns: instance * p is XNA's p * InstanceMatrix.
    mat4 instance = mat4(vs_v2, vs_v3, vs_v4, vs_v5);

    vec4 worldPosition = instance * (vs_v0 * world);
    gl_Position = (worldPosition * view) * projection;
    vTexCoord0 = vec4(vs_v1.xy, 0.0, 0.0);

    // MonoGame's Direct3D-to-OpenGL fix-up (render target flip, half pixel, depth range).
    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
