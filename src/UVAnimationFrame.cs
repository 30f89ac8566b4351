using UnityEngine;

// Shows one cell of a sprite sheet on its renderer's material: FrameX counts columns from the
// left, FrameY rows from the top.
public class UVAnimationFrame : MonoBehaviour
{
	public int FrameX;
	public int FrameY;
	public int FrameColumns = 1;
	public int FrameRows = 1;

	Renderer rend;
	int shownX = -1, shownY = -1, shownColumns, shownRows;

	// Steps one cell right, wrapping to the start of the next row, and from the last row to the first.
	public void NextFrame()
	{
		if (++FrameX < FrameColumns) {
			return;
		}
		FrameX = 0;
		if (++FrameY >= FrameRows) {
			FrameY = 0;
		}
	}

	void Start()
	{
		applyFrame();
	}

	void Update()
	{
		applyFrame();
	}

	void applyFrame()
	{
		if (FrameX == shownX && FrameY == shownY && FrameColumns == shownColumns && FrameRows == shownRows) {
			return;
		}
		if (rend == null && (rend = GetComponent<Renderer>()) == null) {
			return;
		}
		shownX = FrameX;
		shownY = FrameY;
		shownColumns = FrameColumns;
		shownRows = FrameRows;

		int columns = Mathf.Max(1, FrameColumns);
		int rows = Mathf.Max(1, FrameRows);
		// Texture v runs upwards, so row 0 is the top strip of the sheet.
		rend.material.mainTextureScale = new Vector2(1f / columns, 1f / rows);
		rend.material.mainTextureOffset = new Vector2((float)FrameX / columns, 1f - (float)(FrameY + 1) / rows);
	}
}
