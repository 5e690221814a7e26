/*
 * Picks one material from the list at random on Awake and puts it on this object's renderer or on
 * its Projector, depending on materialType. An empty list leaves the object unchanged.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Random Material")]
public class RandomMaterial : MonoBehaviour
{
	public MaterialType materialType = MaterialType.RendererMaterial;

	public Material[] materials;

	public virtual void Awake()
	{
		if (materials.Length != 0)
		{
			switch (this.materialType)
			{
			case MaterialType.RendererMaterial:
				// The integer Range excludes its upper bound, so each index from 0 to Length−1 can
				// be picked.
				this.renderer.material = this.materials[UnityEngine.Random.Range(0, this.materials.Length)];
				break;
			case MaterialType.ProjectorMaterial:
			{
				// This case expects a Projector on the same object.
				Projector projector = (Projector)this.GetComponent(typeof(Projector));
				projector.material = this.materials[UnityEngine.Random.Range(0, this.materials.Length)];
				break;
			}
			}
		}
	}
}
