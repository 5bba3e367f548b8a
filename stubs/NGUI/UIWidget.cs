// Stand-in for NGUI's widgets (UIRect, UIWidget, UILabel): plain holders of what a label shows; nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
}

public class UIWidget : UIRect
{
	public Color color = Color.white;

}

public class UILabel : UIWidget
{
	public string text = "";
}
