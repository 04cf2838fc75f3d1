/*
 * Outlines a TextMesh by adding an offset child TextMesh and keeping it in sync. Start builds the
 * child with a copy of this renderer's material switched to the Font-RenderBehind shader.
 * LateUpdate copies text, layout, font, texture and sorting settings to every child each frame, so
 * changes made during Update reach the copy in the same frame. SetFont uses the outline created in
 * Start and must come after it.
 */
using UnityEngine;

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
		// Shifts the copy 0.005 units right and 0.005 down in local space, just below-right of the
		// text.
		Vector3 localPosition = new Vector3(0.005f, -0.005f, 0f);
		this.outline = new GameObject("GUI Textmesh Outline", new System.Type[]
		{
			typeof(TextMesh)
		});
		this.outline.layer = 27;
		this.outline.transform.parent = base.transform;
		this.outline.transform.localScale = Vector3.one;
		this.outline.transform.localPosition = localPosition;
		this.outline.transform.localRotation = Quaternion.identity;
		MeshRenderer outlineRenderer = this.outline.GetComponent<MeshRenderer>();
		// A new material instance, so the shader swap and color change below leave the text's own
		// material untouched.
		outlineRenderer.material = new Material(this.meshRenderer.material);
		outlineRenderer.sharedMaterial.shader = (Resources.Load("Font-RenderBehind") as Shader);
		// Keeps the copied RGB with alpha forced to 1.
		outlineRenderer.sharedMaterial.color = new Color(outlineRenderer.sharedMaterial.color.r, outlineRenderer.sharedMaterial.color.g, outlineRenderer.sharedMaterial.color.b, 1f);
		outlineRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		outlineRenderer.receiveShadows = false;
		outlineRenderer.sortingLayerID = this.meshRenderer.sortingLayerID;
		outlineRenderer.sortingLayerName = this.meshRenderer.sortingLayerName;
	}

	private void LateUpdate()
	{
		// The outline alpha is half the text's: text at alpha 1 gives 0.5, so the outline fades
		// along with the text.
		this.outlineColor.a = this.textMesh.color.a * 0.5f;
		// Every child, not just the created outline, must carry a TextMesh and a MeshRenderer,
		// since each one is synced here.
		for (int i = 0; i < base.transform.childCount; i++)
		{
			TextMesh childText = base.transform.GetChild(i).GetComponent<TextMesh>();
			childText.color = this.outlineColor;
			childText.text = this.textMesh.text;
			childText.alignment = this.textMesh.alignment;
			childText.anchor = this.textMesh.anchor;
			childText.characterSize = this.textMesh.characterSize;
			childText.font = this.textMesh.font;
			childText.fontSize = this.textMesh.fontSize;
			childText.fontStyle = this.textMesh.fontStyle;
			childText.richText = this.textMesh.richText;
			childText.tabSize = this.textMesh.tabSize;
			childText.lineSpacing = this.textMesh.lineSpacing;
			childText.offsetZ = this.textMesh.offsetZ;
			MeshRenderer childRenderer = base.transform.GetChild(i).GetComponent<MeshRenderer>();
			childRenderer.sharedMaterial.mainTexture = this.meshRenderer.sharedMaterial.mainTexture;
			childRenderer.sortingLayerID = this.meshRenderer.sortingLayerID;
			childRenderer.sortingLayerName = this.meshRenderer.sortingLayerName;
		}
	}

	public void SetFont(Font font)
	{
		this.textMesh.font = font;
		// The outline's font itself is copied on the next LateUpdate; only its texture is updated
		// here.
		this.outline.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = base.GetComponent<MeshRenderer>().sharedMaterial.mainTexture;
	}
}
