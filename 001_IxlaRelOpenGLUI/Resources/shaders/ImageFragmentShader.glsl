precision mediump float;
uniform sampler2D texture;
varying vec2 fragTexCoord;
varying vec4 fragColor;

void main()
{
	gl_FragColor = texture2D(texture, fragTexCoord) * fragColor;
}
