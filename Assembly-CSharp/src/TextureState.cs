/*
 * On InitializeCondition, replaces one material slot of Renderer with a copy showing OnTexture or
 * OffTexture, depending on the InspectionCondition's Active.
 */
using UnityEngine;

public class TextureState : MonoBehaviour
{
	public Renderer Renderer;
	public Texture OnTexture;
	public Texture OffTexture;
	public int TextureIndex;

	void InitializeCondition()
	{
		// materials returns a copy of the array, so the edited array is assigned back at the end.
		Material[] mats = Renderer.materials;
		Material newMat = new Material(mats[TextureIndex]);
		
		if (GetComponent<InspectionCondition>().Active)
        {
            newMat.mainTexture = OnTexture;
        }
        else
        {
            newMat.mainTexture = OffTexture;
        }
		
		mats[TextureIndex] = newMat;
		Renderer.materials = mats;
	}
}
