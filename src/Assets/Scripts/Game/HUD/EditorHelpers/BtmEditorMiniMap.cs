/*
 * Draws an editor mini-map of the level's screen grid as flat translucent quads, issued every
 * frame through Graphics.DrawMesh rather than through scene objects. Show turns it on and calls
 * RecomputeCells, which sizes a background to the HUD while keeping the grid's aspect ratio, then
 * rebuilds three meshes: the background, one cell and a smaller highlight. While visible, Update
 * draws a cell quad at each non-empty screen position and pulses the highlight over the current
 * screen. It also rebuilds the meshes whenever the current screen changes. The cell and highlight
 * meshes are static, so all instances share them and each instance's _init replaces them.
 */
using System;
using UnityEngine;

// Changelog -------------------------------------------------------------------

// 14/10/2015: created

// -----------------------------------------------------------------------------
public class BtmEditorMiniMap : BaseMonoBehaviour
{
	//
	// Private Members section
	//
	private Material material;
	private ProceduralMesh backgroundMesh;
	private static ProceduralMesh screenMesh;
	private static ProceduralMesh currentScreenMesh;
	private int numScreenW, numScreenH;
	private BtmCellID minBound, maxBound;
	//
	// Public Members section
	//
	public Shader BlendVertexColorShader;
	public float MaxBackgroundPercH = 0.7f;
	public float MaxBackgroundPercW = 0.7f;
	public float ScreenInterSpacePerc = 0.1f;
	/// <summary>
	/// Fraction of a cell's slot removed from each side to leave a gap between cells; 0.1 shrinks a
	/// cell to 80% of its slot.
	/// </summary>
	public float MaxSreenPercW = 0.1f;
	public float BackgroundPercOffetH;
	private Vector3 backgroundCenterOffset = Vector3.zero;
	private float bgw, bgh;
	private float screenw, screenh;
	private BtmLevelScreen lastScreen;

	public bool visible { get; private set; }

	public Transform transform { get; private set; }
	//
	// GameObjectworld section
	//
	public void Awake()
	{
		transform = base.transform;

		visible = false;

		// The material is built from BlendVertexColorShader here, so that field has to be assigned
		// before Awake runs.
		_init();

	}

	protected void _init()
	{
		material = new Material(BlendVertexColorShader);

		backgroundMesh = new ProceduralMesh();
		backgroundMesh.initData();
		backgroundMesh.mesh = new Mesh();

		screenMesh = new ProceduralMesh();
		screenMesh.initData();
		screenMesh.mesh = new Mesh();

		currentScreenMesh = new ProceduralMesh();
		currentScreenMesh.initData();
		currentScreenMesh.mesh = new Mesh();

	}

	public void ToggleVisibility()
	{
		if (visible)
		{
			Hide();
		}
		else
		{
			Show();
		}
	}

	public void Show()
	{
		visible = true;

		RecomputeCells();
	}

	public void Hide()
	{
		visible = false;
	}

	public void RecomputeCells()
	{
		if (!visible)
		{
			return;
		}

		if (BtmMain.Instance.Level == null)
		{
			return;
		}

		minBound = BtmMain.Instance.Level.BoundMinID;
		maxBound = BtmMain.Instance.Level.BoundMaxID;

		// The count is the bound difference, not the inclusive cell count, and is clamped to at
		// least 1 so rate and screenw never divide by zero; bounds 0..4 give 4 although Update
		// draws 5 columns.
		numScreenW = Mathf.Clamp(maxBound.x - minBound.x, 1, System.Int32.MaxValue);
		numScreenH = Mathf.Clamp(maxBound.y - minBound.y, 1, System.Int32.MaxValue);

		float rate = (float)numScreenW / (float)numScreenH;

		bgw = BtmMain.Instance.MainCamera.HudWidth * MaxBackgroundPercW;
		bgh = BtmMain.Instance.MainCamera.HudHeight * MaxBackgroundPercH;

		// A wide grid keeps the full width and shrinks the height, and a tall one does the
		// reverse. Example: 4 by 2 gives rate 2, so with a HUD width of 100, bgw is 70 and bgh is
		// 35.
		if (rate >= 1)
		{
			bgh = bgw / rate;
		}
		else
		{
			bgw = bgh * rate;
		}

		// Continuing the example, 70 / 4 gives 17.5, less 2 * 17.5 * 0.1 = 3.5, so cells are 14
		// units wide; height copies width, so every cell is square.
		screenw = bgw / (float)numScreenW;
		screenw -= 2.0f * screenw * MaxSreenPercW;
		screenh = screenw;

		screenMesh.clear();
		screenMesh.addQuad(new Rect(0, 0, screenw, screenh), new Rect(0, 0, 1.0f, 1.0f), new Vector2(-0.5f * screenw, -0.5f * screenh));
		screenMesh.apply();
		screenMesh.setColor(Color.green.a(0.3f));

		float ratio = 0.5f;
		currentScreenMesh.clear();
		currentScreenMesh.addQuad(new Rect(0, 0, screenw * ratio, screenh * ratio), new Rect(0, 0, 1.0f, 1.0f), new Vector2(-0.5f * screenw * ratio, -0.5f * screenh * ratio));
		currentScreenMesh.apply();
		currentScreenMesh.setColor(Color.blue.a(0.9f));

		// Cell centres reach ±bgw/2 at the edges, so the background is padded by one and a half
		// cells to keep edge cells inside it.
		float w = bgw + screenw * 1.5f;
		float h = bgh + screenh * 1.5f;

		backgroundMesh.clear();
		backgroundMesh.addQuad(new Rect(0, 0, w, h), new Rect(0, 0, 1.0f, 1.0f), new Vector2(-0.5f * w, -0.5f * h));
		backgroundMesh.apply();
		backgroundMesh.setColor(Color.black.a(0.2f));
	}
	// Update is called once per frame
	public void Update()
	{
		if (!visible || BtmMain.Instance.Level == null)
		{
			return;
		}

		BtmLevel level = BtmMain.Instance.Level;

		// lastScreen is null on the first visible frame, where Show has just rebuilt the meshes;
		// after that a change of current screen triggers a rebuild.
		if (lastScreen != null)
		{
			if (lastScreen != level.CurrentScreen)
			{
				RecomputeCells();
			}
		}

		lastScreen = level.CurrentScreen;

		Vector3 basePosition = transform.position;
		// The background sits 5 units along z from this object, cells 0.1 lower in z and the
		// highlight 0.1 lower again, giving a fixed stacking order.
		basePosition.z += 5f;

		Graphics.DrawMesh(backgroundMesh.mesh, basePosition + backgroundCenterOffset, Quaternion.identity, material, 8);

		basePosition.z -= 0.1f;

		Vector3 localPosition = Vector3.zero;

		int numCellH = (maxBound.y - minBound.y);
		int numCellW = (maxBound.x - minBound.x);

		// With a single row or column the difference is 0, so the half offset puts that cell at
		// lerp 0.5, the centre of the background.
		float offsetH = numCellH > 0 ? 0 : 0.5f;
		float offsetW = numCellW > 0 ? 0 : 0.5f;

		numCellH = Mathf.Max(1, numCellH);
		numCellW = Mathf.Max(1, numCellW);

		for (int j = minBound.y; j <= maxBound.y; ++j)
		{
			float lerpH = (float)(j - minBound.y) * 1f / numCellH + offsetH;

			for (int i = minBound.x; i <= maxBound.x; ++i)
			{
				float lerpW = (float)(i - minBound.x) * 1f / numCellW + offsetW;

				BtmLevelScreen screen = level.GetScreenAt(j, i);

				if (screen != null)
				{
					// lerp 0..1 maps to -bgw/2..+bgw/2; column 2 of bounds 0..4 gives lerp 0.5 and
					// x 0.
					localPosition.x = (lerpW * 2f - 1f) * bgw * 0.5f;
					localPosition.y = (lerpH * 2f - 1f) * bgh * 0.5f;
					localPosition.z = 0f;

					// Screens flagged EditorEmpty get no cell quad but can still get the
					// highlight.
					if (!screen.EditorEmpty)
					{
						Graphics.DrawMesh(screenMesh.mesh, basePosition + backgroundCenterOffset + localPosition, Quaternion.identity, material, 8);
					}

					if (screen == level.CurrentScreen)
					{
						// Hightlight
						localPosition.z = -0.1f;

						// The highlight scale swings between 0.8 and 1.1, with a period of about
						// 0.63 seconds (2π/10).
						float scale = Mathf.Lerp(0.8f, 1.1f, Mathf.Sin(Time.time * 10f) * 0.5f + 0.5f);

						Graphics.DrawMesh(currentScreenMesh.mesh, Matrix4x4.TRS(basePosition + backgroundCenterOffset + localPosition, Quaternion.identity, new Vector3(scale, scale, scale))
													, material, 8);
					}

				}
			}
		}
	}

}
