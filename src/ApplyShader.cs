using UnityEngine;

public class ApplyShader : MonoBehaviour {

	private Material[] thisMaterial;

	private string[] shaders;

	/// <summary>
	/// Re-assigns each shared material's shader, looked up by its own name, so the runtime copy is
	/// used. This changes every renderer that shares these materials.
	/// </summary>
	void Start()
	{
		//grabs references to current material
		thisMaterial = GetComponent<Renderer>().sharedMaterials;

		//gets all the shaders from the material
		shaders = new string[thisMaterial.Length];

		for (int i = 0; i < thisMaterial.Length; i++)
		{
			shaders[i] = thisMaterial[i].shader.name;
		}

		//then apply back into thisMaterial
		for (int i = 0; i < thisMaterial.Length; i++)
		{
			thisMaterial[i].shader = Shader.Find(shaders[i]);
		}
	}
}
