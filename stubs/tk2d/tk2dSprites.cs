// Stands in for 2D Toolkit's sprites and text meshes, which hold what is set on them.
using UnityEngine;

public class tk2dFontData : Object { }

public class tk2dBaseSprite : MonoBehaviour
{
	[field: SerializeField] public Color color { get; set; } = Color.white;
	[field: SerializeField] public int SortingOrder { get; set; }
	[field: SerializeField] public string spriteName { get; private set; }

	public void SetSprite(string name) => spriteName = name;
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dTextMesh : MonoBehaviour
{
	[field: SerializeField] public string text { get; set; } = "";
	[field: SerializeField] public Color color { get; set; } = Color.white;
	[field: SerializeField] public Color color2 { get; set; } = Color.white;
	[field: SerializeField] public tk2dFontData font { get; set; }
	[field: SerializeField] public Vector3 scale { get; set; } = Vector3.one;
	[field: SerializeField] public int SortingOrder { get; set; }

	// The text is shown as set; there is no mesh to rebuild.
	public void Commit() { }
}
