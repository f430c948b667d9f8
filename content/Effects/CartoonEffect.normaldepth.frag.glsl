// CartoonEffect pixel shader of the NormalDepth technique: the view-space normal in rgb
// (mapped from -1..1 to 0..1) and the view depth in alpha, read later by the
// PostprocessEffect's EdgeDetect to find outlines. No uniforms, no samplers.
// Depth d is stored as d / (d + DepthScale): 0 at the eye, 0.5 at DepthScale, toward 1 far
// away (the cleared black's alpha of 1 reads as infinitely far), so nearby steps stand out
// in 8 bits while a floor seen at a grazing angle changes only gradually.

#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

varying vec4 vTexCoord3;

const float DepthScale = 1000.0;

void main()
{
    float depth = max(vTexCoord3.w, 0.0);
    gl_FragColor = vec4(normalize(vTexCoord3.xyz) * 0.5 + 0.5, depth / (depth + DepthScale));
}
