precision highp float;
attribute vec2 vertex;
attribute vec2 texCoord;
attribute vec4 color;
uniform mat4 projectionMatrix;
uniform mat4 modelViewMatrix;
varying vec2 fragTexCoord;
varying vec4 fragColor;

void main()
{
	fragTexCoord = texCoord;
	fragColor = color;
	gl_Position = projectionMatrix * modelViewMatrix * vec4(vertex, 0.0, 1.0);
}
