using UnityEngine;

// The background of a screen, spawned by its ScreenBackgroundSpawner: centred on its screen, with the ambiant
// colour that the camera takes on that screen.
public class ScreenBackground : MonoBehaviour
{
	private ScreenBackgroundSpawner m_spawner;
	private Color m_ambiantColor = Color.white;

	public ScreenBackgroundSpawner Spawner
	{
		get { return m_spawner; }
		set { m_spawner = value; }
	}

	public Color AmbiantColor
	{
		get { return m_ambiantColor; }
		set { m_ambiantColor = value; }
	}

	public void init(BtmLevelScreen _screen)
	{
		m_ambiantColor = m_spawner.ScreenAmbiantColor;
		if (_screen != null)
		{
			float x, y;
			_screen.GetCenterPos(out x, out y);
			transform.position = new Vector3(x, y, transform.position.z);
		}
	}
}
