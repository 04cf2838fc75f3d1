/*
 * Each frame, in edit mode as well as play mode, shows stringToFix on this object's TextMesh after
 * passing it through ArabicFixer.Fix with the tashkeel and Hindu-numeral options.
 */
using ArabicSupport;
using UnityEngine;

[ExecuteInEditMode]
public class ArabicFixerTest : MonoBehaviour
{
    public string stringToFix = "الانحناء يمينًا";
    public bool showTashkeel = false;
    public bool useHinduNumbers = false;

    private TextMesh textMesh;
    
    // Use this for initialization
    void Start()
    {
        // Uses an existing TextMesh if there is one, otherwise adds one.
        if (textMesh == null)
            textMesh = gameObject.GetComponent<TextMesh>();
        
        if (textMesh == null)
            textMesh = gameObject.AddComponent<TextMesh>();
    }
    
    // Update is called once per frame
    void Update()
    {
        textMesh.text = ArabicFixer.Fix(stringToFix, showTashkeel, useHinduNumbers);
    }
}
