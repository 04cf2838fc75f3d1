using UnityEngine;

/// <summary>
/// Gives a TextMesh an outline by adding a darker copy as a child, offset and drawn behind it.
/// </summary>
public class TextOutline : MonoBehaviour
{
	public Color outlineColor = Color.black;
	private TextMesh textMesh;
	private MeshRenderer meshRenderer;
	private GameObject outline;

	private void Start()
	{
		this.textMesh = base.GetComponent<TextMesh>();
		this.meshRenderer = base.GetComponent<MeshRenderer>();
		Vector3 localPosition = new Vector3(0.005f, -0.005f, 0f);
		this.outline = new GameObject("GUI Textmesh Outline", new System.Type[]
		{
			typeof(TextMesh)
		});
		// Layer 27 is hard-coded; the copy is drawn on that layer.
		this.outline.layer = 27;
		this.outline.transform.parent = base.transform;
		this.outline.transform.localScale = Vector3.one;
		this.outline.transform.localPosition = localPosition;
		this.outline.transform.localRotation = Quaternion.identity;
		MeshRenderer component = this.outline.GetComponent<MeshRenderer>();
		// A material copy, so changing the shader does not change the source text's material.
		component.material = new Material(this.meshRenderer.material);
		component.sharedMaterial.shader = (Resources.Load("Font-RenderBehind") as Shader);
		component.sharedMaterial.color = new Color(component.sharedMaterial.color.r, component.sharedMaterial.color.g, component.sharedMaterial.color.b, 1f);
		component.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		component.receiveShadows = false;
		component.sortingLayerID = this.meshRenderer.sortingLayerID;
		component.sortingLayerName = this.meshRenderer.sortingLayerName;
	}

	private void LateUpdate()
	{
		// The outline is drawn at half the alpha of the source text so it fades along with it.
		this.outlineColor.a = this.textMesh.color.a * 0.5f;
		// Every child is copied to, so every child must have a TextMesh and MeshRenderer.
		for (int i = 0; i < base.transform.childCount; i++)
		{
			TextMesh component = base.transform.GetChild(i).GetComponent<TextMesh>();
			component.color = this.outlineColor;
			component.text = this.textMesh.text;
			component.alignment = this.textMesh.alignment;
			component.anchor = this.textMesh.anchor;
			component.characterSize = this.textMesh.characterSize;
			component.font = this.textMesh.font;
			component.fontSize = this.textMesh.fontSize;
			component.fontStyle = this.textMesh.fontStyle;
			component.richText = this.textMesh.richText;
			component.tabSize = this.textMesh.tabSize;
			component.lineSpacing = this.textMesh.lineSpacing;
			component.offsetZ = this.textMesh.offsetZ;
			MeshRenderer component2 = base.transform.GetChild(i).GetComponent<MeshRenderer>();
			component2.sharedMaterial.mainTexture = this.meshRenderer.sharedMaterial.mainTexture;
			component2.sortingLayerID = this.meshRenderer.sortingLayerID;
			component2.sortingLayerName = this.meshRenderer.sortingLayerName;
		}
	}

	public void SetFont(Font font)
	{
		this.textMesh.font = font;
		// The font atlas texture must be copied again as well, or the outline keeps showing the
		// old font's glyphs.
		this.outline.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = base.GetComponent<MeshRenderer>().sharedMaterial.mainTexture;
	}
}
