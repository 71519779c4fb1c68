// Stand-in for the NGUI widgets that src/ uses: plain holders of what a renderer would draw.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = string.Empty;
	public Color color = Color.white;
	public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UISprite : MonoBehaviour
{
	public string spriteName = string.Empty;
	public Color color = Color.white;
}

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
}
