// BillboardEffect pixel shader of the HardwareInstancing technique: a plain plant green,
// darker toward the bottom of the quad (texture coordinate v = 1). No uniforms, no samplers.

#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

varying vec4 vTexCoord0;

const vec3 BottomColor = vec3(0.2, 0.35, 0.1);
const vec3 TopColor = vec3(0.5, 0.72, 0.28);

void main()
{
    gl_FragColor = vec4(mix(TopColor, BottomColor, clamp(vTexCoord0.y, 0.0, 1.0)), 1.0);
}
