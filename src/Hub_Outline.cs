/*
 * Appends a second material, a copy of the first using the 2DOutline shader at width 0.3, and sets
 * its outline colour every frame to a quarter of the first material's colour.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Hub_Outline : MonoBehaviour
{
	Renderer _Renderer;

	void Start() {
		_Renderer = GetComponent<Renderer>();
		//	Trigger Lazy Renderers
		_Renderer.material.color = _Renderer.material.color;
		List<Material> Materials = new List<Material>(_Renderer.materials);
		Materials.Add(Instantiate(_Renderer.material));
		Materials[1].shader = Shader.Find("2DOutline");
		Materials[1].SetFloat("_ASEOutlineWidth", 0.3f);
		GetComponent<Renderer>().materials = Materials.ToArray();
	}

	void Update() {
		_Renderer.materials[1].SetColor("_ASEOutlineColor", _Renderer.materials[0].color * 0.25f);
	}
}
