uniform sampler2D texture;
varying vec2 fragTexCoord;
varying vec4 fragColor;

void main()
{
	// glyph atlases hold alpha only
	gl_FragColor = vec4(fragColor.rgb, fragColor.a * texture2D(texture, fragTexCoord).a);
}
