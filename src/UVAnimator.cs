/*
 * Steps a UVAnimationFrame through a list of sprite-sheet cells at FramesPerSecond, then loops or
 * stops on the last cell. When the cell list is empty, it builds one covering the whole sheet,
 * either row by row or column by column.
 */
using UnityEngine;

[RequireComponent(typeof(UVAnimationFrame))]
class UVAnimator : MonoBehaviour {
	public int[] AnimationFrameCells;
	public float FramesPerSecond = 15;
	public bool LoopAnimation;
	public bool FramesRunVertical;

	float frameTime;
	int frameIx = -1;
	Vector3 lastScale = Vector3.zero;
	UVAnimationFrame uvAnim;

	void Update()
	{
		if ( uvAnim == null && ( uvAnim = this.GetComponent<UVAnimationFrame>() ) == null ) {
			throw new UnityException( "No UVAnimFrame found on gob=" + this.gameObject.name );
		}
		if ( AnimationFrameCells.Length < 1 ) {
			AnimationFrameCells = new int[ uvAnim.FrameColumns * uvAnim.FrameRows ];
			int d = 0, rows = uvAnim.FrameRows;
			for ( ; d < AnimationFrameCells.Length; ++d ) {
				// Column-by-column example with 4 columns and 2 rows: d = 0, 1, 2, 3 map to cells
				// 0, 4, 1, 5.
				AnimationFrameCells[ d ] = FramesRunVertical
					? d % rows * uvAnim.FrameColumns + d / rows
					: d;
			}
		}
		if ( FramesPerSecond <= 0 ) {
			return;
		}
		frameTime += Time.deltaTime;

		float c = 1 / FramesPerSecond;
		if ( frameTime < c ) {
			return;
		}
		// Subtracting the period keeps leftover time, so the average rate holds; at most one frame
		// advances per Update.
		frameTime -= c;
		if ( ++frameIx >= AnimationFrameCells.Length ) {
			if ( LoopAnimation ) {
				frameIx = 0;
			} else {
				// A non-looping animation stays on its last cell and disables itself.
				--frameIx;
				this.enabled = false;
			}
		}
		setAnimFrame();
	}

	void setAnimFrame() {
		int columns = uvAnim.FrameColumns;
		int cell = AnimationFrameCells[ frameIx ];
		int column = cell % columns;
		int row = cell / columns;
		uvAnim.FrameX = column;
		uvAnim.FrameY = row;
	}
}
