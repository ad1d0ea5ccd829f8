/*
 * Slides a UI RectTransform into or out of view by a distance equal to the canvas size, either as
 * a DOTween tween or by setting it straight to a given percentage of the way. FlyIn or FlyOut
 * wraps the moving rect, the canvas rect and the direction into a RectData. A direction method
 * (Left, Right, Top or Bottom) then turns that into a start and end position through its matching
 * Positions method. The positions are then handed to one of the two Move overloads.
 */
using UnityEngine;
using DG.Tweening;

public static class AnimationExtension2D {
	public struct StartEnd2D {
		public Vector2 start;
		public Vector2 end;
		
        public StartEnd2D(Vector2 start, Vector2 end) {
			this.start = start;
			this.end = end;
		}
		
        /// <summary>
        /// Plain linear interpolation with no clamping: start (-800,0), end (0,0) and percent 0.5
        /// give (-400,0).
        /// </summary>
        public Vector2 ValueFromPercent (float percent)
		{
			return new Vector2 (
				start.x + (end.x - start.x) * percent,
				start.y + (end.y - start.y) * percent);
		}
        
        /// <summary>
        /// Does not read this instance, only the range argument, so any StartEnd2D can be used to
        /// call it.
        /// </summary>
        public float PercentFromValue ( StartEnd2D range, Vector2 value)
		{
			// Reorders the range so x rises, or y rises when x is equal, and mirrors the result.
			// For start (100,0), end (0,0) and value (25,0), the flipped range gives 0.25, so this
			// returns 0.75.
			if (range.start.x > range.end.x || range.start.x == range.end.x && range.start.y > range.end.y) {
				return 1 - PercentFromValue (new StartEnd2D (range.end, range.start), value);
			}
			// Once ordered, any component below start clamps to 0 and any component above end
			// clamps to 1.
			if (value.x < range.start.x || value.y < range.start.y) {
				return 0;
			}
			if (value.x > range.end.x || value.y > range.end.y) {
				return 1;
			}
			float innerValue;
			float lower;
			float upper;
			// Measures along x when x changes; otherwise along y. With start (0,0), end (100,0)
			// and value (25,0) the result is 0.25.
			if (range.start.x <= value.x && range.end.x >= value.x && range.start.x != range.end.x) {
				innerValue = value.x;
				lower = range.start.x;
				upper = range.end.x;
			} else if (range.start.y <= value.y && range.end.y >= value.y && range.start.y != range.end.y) {
				innerValue = value.y;
				lower = range.start.y;
				upper = range.end.y;
			} else {
				return 1; // No difference means it is already done
			}
			return (innerValue - lower) / (upper - lower);
		}

		public override string ToString ()
		{
			return "start: " + start + " end: " + end;
		}
	}
	
	/// <summary>
	/// Sets the position immediately, for driving the slide by hand, such as from a scroll or drag
	/// value.
	/// </summary>
	public static Vector2 Move (RectData rectData, StartEnd2D positions, float percent)
	{
		Vector2 sum = positions.ValueFromPercent (percent);
		rectData.movingRect.anchoredPosition = sum;
		return sum;
	}
	
	public static Tweener Move (RectData rectData, float duration, Ease ease, StartEnd2D positions, bool beginFromStart = true)
	{
		// When false, the tween runs from wherever the rect is now, so an interrupted slide can
		// continue without jumping.
		if (beginFromStart) {
			rectData.movingRect.anchoredPosition = positions.start;
		}
        return rectData.movingRect.DOAnchorPos(positions.end, duration).SetEase(ease);
	}

    /// <summary>
    /// Direction is fixed here: the Positions methods read flyIn to pick which end is offscreen.
    /// </summary>
    public static RectData FlyIn(this RectTransform thisRectTransform, RectTransform canvasRect)
    {
        return new RectData(thisRectTransform, canvasRect, true);
    }

    public static RectData FlyOut(this RectTransform thisRectTransform, RectTransform canvasRect)
    {
        return new RectData(thisRectTransform, canvasRect, false);
    }

    public static Tweener Left(this RectData rectData, float duration, Ease ease, bool beginFromStart = true)
    {
        return AnimationExtension2D.Move(rectData, duration, ease, LeftPositions(rectData), beginFromStart);
    }

    public static Tweener Right(this RectData rectData, float duration, Ease ease, bool beginFromStart = true)
    {
        return AnimationExtension2D.Move(rectData, duration, ease, RightPositions(rectData), beginFromStart);
    }

    public static Tweener Top(this RectData rectData, float duration, Ease ease, bool beginFromStart = true)
    {
        return AnimationExtension2D.Move(rectData, duration, ease, TopPositions(rectData), beginFromStart);
    }

    public static Tweener Bottom(this RectData rectData, float duration, Ease ease, bool beginFromStart = true)
    {
        return AnimationExtension2D.Move(rectData, duration, ease, BottomPositions(rectData), beginFromStart);
    }

    public static Vector2 Left(this RectData rectData, float percent)
    {
        return AnimationExtension2D.Move(rectData, LeftPositions(rectData), percent);
    }

    public static Vector2 Right(this RectData rectData, float percent)
    {
        return AnimationExtension2D.Move(rectData, RightPositions(rectData), percent);
    }

    public static Vector2 Top(this RectData rectData, float percent)
    {
        return AnimationExtension2D.Move(rectData, TopPositions(rectData), percent);
    }

    public static Vector2 Bottom(this RectData rectData, float percent)
    {
        return AnimationExtension2D.Move(rectData, BottomPositions(rectData), percent);
    }

    /// <summary>
    /// Both ends are built from movingRect's anchoredPosition as it is at call time, with x
    /// replaced. For a canvas 800 wide, fly-in goes from -800 to 0 and fly-out from 0 to -800.
    /// </summary>
    public static StartEnd2D LeftPositions(this RectData rectData)
    {
        float start;
        float end;

        if (rectData.flyIn)
        {
            start = -rectData.canvasRect.sizeDelta.x;
            end = 0;
        }
        else
        {
            start = 0;
            end = -rectData.canvasRect.sizeDelta.x;
        }

        return new StartEnd2D(rectData.movingRect.anchoredPosition.SetX(start),rectData.movingRect.anchoredPosition.SetX(end));
    }

    /// <summary>
    /// Mirrors LeftPositions with a positive offset of the canvas width.
    /// </summary>
    public static StartEnd2D RightPositions(this RectData rectData)
    {
        float start;
        float end;

        if (rectData.flyIn)
        {
            start = rectData.canvasRect.sizeDelta.x;
            end = 0;
        }
        else
        {
            start = 0;
            end = rectData.canvasRect.sizeDelta.x;
        }

        return new StartEnd2D(rectData.movingRect.anchoredPosition.SetX(start), rectData.movingRect.anchoredPosition.SetX(end));
    }

    /// <summary>
    /// Uses the canvas height as a positive y offset. With a height of 600, fly-in starts at 600
    /// and ends at 0.
    /// </summary>
    public static StartEnd2D TopPositions(this RectData rectData)
    {
        float start;
        float end;

        if (rectData.flyIn)
        {
            start = rectData.canvasRect.sizeDelta.y;
            end = 0;
        }
        else
        {
            start = 0;
            end = rectData.canvasRect.sizeDelta.y;
        }

        return new StartEnd2D(rectData.movingRect.anchoredPosition.SetY(start), rectData.movingRect.anchoredPosition.SetY(end));
    }

    /// <summary>
    /// Mirrors TopPositions with a negative y offset.
    /// </summary>
    public static StartEnd2D BottomPositions(this RectData rectData)
    {
        float start;
        float end;

        if (rectData.flyIn)
        {
            start = -rectData.canvasRect.sizeDelta.y;
            end = 0;
        }
        else
        {
            start = 0;
            end = -rectData.canvasRect.sizeDelta.y;
        }

        return new StartEnd2D(rectData.movingRect.anchoredPosition.SetY(start), rectData.movingRect.anchoredPosition.SetY(end));
    }
}
