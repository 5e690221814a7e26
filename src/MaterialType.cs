/*
 * Serializable enum naming two material kinds: renderer and projector.
 */
using System;
[Serializable]
public enum MaterialType
{
	RendererMaterial,
	ProjectorMaterial
}
