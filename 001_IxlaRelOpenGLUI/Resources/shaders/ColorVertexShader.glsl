precision highp float;
attribute vec2 vertex;
attribute vec4 color;
uniform mat4 projectionMatrix;
uniform mat4 modelViewMatrix;
varying vec4 fragColor;

void main()
{
	fragColor = color;
	gl_Position = projectionMatrix * modelViewMatrix * vec4(vertex, 0.0, 1.0);
}
