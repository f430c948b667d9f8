// PostprocessEffect pixel shader of the EdgeDetect technique, drawn through SpriteBatch:
// it has no vertex shader of its own, so SpriteBatch's vertex shader supplies vFrontColor
// and vTexCoord0. The scene is SpriteBatch's texture (ps_s0, slot 0); it is darkened where
// the normal/depth image (ps_s1, slot 1) changes by more than a threshold across
// EdgeWidth pixels, by EdgeIntensity.
//
// ps_uniforms_vec4: [0].x EdgeWidth  [1].x EdgeIntensity  [2].xy ScreenResolution

#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform vec4 ps_uniforms_vec4[3];
uniform sampler2D ps_s0;
uniform sampler2D ps_s1;

varying vec4 vFrontColor;
varying vec4 vTexCoord0;

#define EdgeWidth ps_uniforms_vec4[0].x
#define EdgeIntensity ps_uniforms_vec4[1].x
#define ScreenResolution ps_uniforms_vec4[2].xy

const float NormalThreshold = 0.5;
const float NormalSensitivity = 1.0;
const float DepthThreshold = 0.05;
const float DepthSensitivity = 10.0;

void main()
{
    vec2 uv = vTexCoord0.xy;
    vec4 scene = texture2D(ps_s0, uv) * vFrontColor;

    // Compare the normal/depth image across the two diagonals of an EdgeWidth-pixel square.
    vec2 offset = 0.5 * EdgeWidth / ScreenResolution;
    vec4 a = texture2D(ps_s1, uv + vec2(-offset.x, -offset.y));
    vec4 b = texture2D(ps_s1, uv + vec2(offset.x, offset.y));
    vec4 c = texture2D(ps_s1, uv + vec2(-offset.x, offset.y));
    vec4 d = texture2D(ps_s1, uv + vec2(offset.x, -offset.y));
    vec4 delta = abs(a - b) + abs(c - d);

    float normalEdge = clamp((delta.x + delta.y + delta.z - NormalThreshold) * NormalSensitivity, 0.0, 1.0);
    float depthEdge = clamp((delta.w - DepthThreshold) * DepthSensitivity, 0.0, 1.0);
    float edge = clamp((normalEdge + depthEdge) * EdgeIntensity, 0.0, 1.0);

    gl_FragColor = vec4(scene.rgb * (1.0 - edge), scene.a);
}
