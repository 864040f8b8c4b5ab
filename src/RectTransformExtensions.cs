/*
 * Extension helpers for RectTransform layout math: edge and corner offsets from the pivot, edges
 * in the parent's anchor space, corner and side dragging that resizes through sizeDelta, point
 * containment, pivot changes that keep the rect in place, and fitting or clamping against a
 * parent. The Move methods read the current edge with the RelativeParent helpers, then split the
 * change between anchoredPosition and sizeDelta. Only CentrePos reads localScale.
 */
using UnityEngine;
using UnityEngine.UI;

public static class RectTransformExtensions
{
    public static Vector2 CentrePos(this RectTransform rectTransform, bool calculateInCanvasSpace = false)
    {
        // localPosition is the pivot's position in the parent; the final steps shift it from the
        // pivot to the rect's centre.
        var position = (Vector2)rectTransform.localPosition;


        if (calculateInCanvasSpace)
        {
            // Transform the local position into coordinates that are relative to the root canvas.
            var canvasRectTransform = rectTransform.gameObject.GetComponentInParent<CanvasScaler>().transform as RectTransform;
            // Each ancestor below the CanvasScaler's RectTransform scales the point by its
            // localScale and adds its localPosition, with no rotation applied. The CanvasScaler
            // must sit on a strict ancestor, otherwise the walk reaches a null parent.
            for (var parent = rectTransform.parent as RectTransform;
                parent != canvasRectTransform; parent = parent.parent as RectTransform)
            {
                position.x = position.x * parent.localScale.x;
                position.y = position.y * parent.localScale.y;
                position = position + (Vector2)parent.localPosition;
            }
        }

        // Moves from pivot to centre: width 100, pivot.x 0 and scale 1 add 50, while pivot.x 0.5
        // adds nothing.
        position.x += (0.5f - rectTransform.pivot.x) * rectTransform.rect.width * rectTransform.localScale.x;
        position.y += (0.5f - rectTransform.pivot.y) * rectTransform.rect.height * rectTransform.localScale.y;

        return position;
    }

    /// <summary>
    /// Edge offsets are measured from the pivot in the rect's own unscaled units: width 200 with
    /// pivot.x 0.25 gives Left -50 and Right 150.
    /// </summary>
    public static float Right(this RectTransform rectTransform)
    {
        return rectTransform.rect.width * (1f - rectTransform.pivot.x);
    }
    
    public static float Left(this RectTransform rectTransform)
    {
        return -rectTransform.rect.width * rectTransform.pivot.x;
    }

    public static float Top(this RectTransform rectTransform)
    {
        return rectTransform.rect.height * (1f - rectTransform.pivot.y);
    }

    public static float Bottom(this RectTransform rectTransform)
    {
        return -rectTransform.rect.height * rectTransform.pivot.y;
    }

    public static Vector2 RightBottomCorner(this RectTransform rectTransform)
    {
        return new Vector2(Right(rectTransform), Bottom(rectTransform));
    }
    
    public static Vector2 LeftTopCorner(this RectTransform rectTransform)
    {
        return new Vector2(Left(rectTransform), Top(rectTransform));
    }

    /// <summary>
    /// The RelativeParent edges add the same offsets to anchoredPosition, giving edge positions in
    /// the space anchoredPosition uses, without scale.
    /// </summary>
    public static float RightRelativeParent(this RectTransform rectTransform)
    {
        return rectTransform.anchoredPosition.x + rectTransform.rect.width * (1f - rectTransform.pivot.x);
    }
    
    public static float LeftRelativeParent(this RectTransform rectTransform)
    {
        return rectTransform.anchoredPosition.x - rectTransform.rect.width * rectTransform.pivot.x;
    }

    public static float TopRelativeParent(this RectTransform rectTransform)
    {
        return rectTransform.anchoredPosition.y + rectTransform.rect.height * (1f - rectTransform.pivot.y);
    }

    public static float BottomRelativeParent(this RectTransform rectTransform)
    {
        return rectTransform.anchoredPosition.y - rectTransform.rect.height * rectTransform.pivot.y;
    }

    public static void MoveLeftTopCorner(this RectTransform rectTransform, Vector2 cornerPos)
    {
        // Moving the position by half the change while the size takes the whole change keeps the
        // opposite corner fixed when the pivot is 0.5. Example: width 100, pivot 0.5 and x 0 put
        // the left edge at -50; a target of -70 gives delta -20, x -10 and width 120, so the left
        // edge lands on -70 and the right stays at 50. Other pivots move the opposite edges too.
        var current = new Vector2(LeftRelativeParent(rectTransform), TopRelativeParent(rectTransform));

        var delta = cornerPos - current;

        var newPos = rectTransform.anchoredPosition + delta / 2f;

        rectTransform.anchoredPosition = newPos;
        // Moving left shrinks the width as delta.x grows, and moving top grows the height as
        // delta.y grows; the other corner methods flip these signs to match their edges.
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x - delta.x, rectTransform.sizeDelta.y + delta.y);
    }

    public static void MoveLeftBottomCorner(this RectTransform rectTransform, Vector2 cornerPos)
    {
        var current = new Vector2(LeftRelativeParent(rectTransform), BottomRelativeParent(rectTransform));

        var delta = cornerPos - current;

        var newPos = rectTransform.anchoredPosition + delta / 2f;

        rectTransform.anchoredPosition = newPos;
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x - delta.x, rectTransform.sizeDelta.y - delta.y);
    }
    
    public static void MoveRightTopCorner(this RectTransform rectTransform, Vector2 cornerPos)
    {
        var current = new Vector2(RightRelativeParent(rectTransform), TopRelativeParent(rectTransform));

        var delta = cornerPos - current;

        var newPos = rectTransform.anchoredPosition + delta / 2f;

        rectTransform.anchoredPosition = newPos;
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x + delta.x, rectTransform.sizeDelta.y + delta.y);
    }  
    
    public static void MoveRightBottomCorner(this RectTransform rectTransform, Vector2 cornerPos)
    {
        var current = new Vector2(RightRelativeParent(rectTransform), BottomRelativeParent(rectTransform));

        var delta = cornerPos - current;

        var newPos = rectTransform.anchoredPosition + delta / 2f;

        rectTransform.anchoredPosition = newPos;
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x + delta.x, rectTransform.sizeDelta.y - delta.y);
    }
    
    public static void MoveLeftSide(this RectTransform rectTransform, float sidePos)
    {
        var current = LeftRelativeParent(rectTransform);

        var delta = sidePos - current;

        var newPos = rectTransform.anchoredPosition;
        newPos = new Vector2(newPos.x + delta / 2f, newPos.y);

        rectTransform.anchoredPosition = newPos;
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x - delta, rectTransform.sizeDelta.y);
    } 

    public static void MoveRightSide(this RectTransform rectTransform, float sidePos)
    {
        var current = RightRelativeParent(rectTransform);

        var delta = sidePos - current;

        var newPos = rectTransform.anchoredPosition;
        newPos = new Vector2(newPos.x + delta / 2f, newPos.y);

        rectTransform.anchoredPosition = newPos;
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x + delta, rectTransform.sizeDelta.y);
    }
    
    public static void MoveTopSide(this RectTransform rectTransform, float sidePos)
    {
        var current = TopRelativeParent(rectTransform);

        var delta = sidePos - current;

        var newPos = rectTransform.anchoredPosition;
        newPos = new Vector2(newPos.x, newPos.y + delta / 2f);

        rectTransform.anchoredPosition = newPos;
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y + delta);

    }  
    
    public static void MoveBottomSide(this RectTransform rectTransform, float sidePos)
    {
        var current = BottomRelativeParent(rectTransform);

        var delta = sidePos - current;

        var newPos = rectTransform.anchoredPosition;
        newPos = new Vector2(newPos.x, newPos.y + delta / 2f);

        rectTransform.anchoredPosition = newPos;
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y - delta);
    } 

    /// <summary>
    /// The point must be in the rect's local space relative to the pivot, and edges count as
    /// inside; with width 100 and pivot 0.5, x from -50 to 50 passes.
    /// </summary>
    public static bool ContainsPoint(this RectTransform rectTransform, Vector2 point)
    {
        var rect = rectTransform.rect;
        var pivot = rectTransform.pivot;

        var left = -rect.width * pivot.x;
        var right = rect.width * (1 - pivot.x);
        var bottom = -rect.height * pivot.y;
        var top = rect.height * (1 - pivot.y);

        return (point.x >= left && point.x <= right && point.y >= bottom && point.y <= top);
    }    
    
    /// <summary>
    /// Padding pulls each edge inward by that amount, so padding 10 on a 100-wide centred rect
    /// accepts x from -40 to 40; negative padding enlarges the area.
    /// </summary>
    public static bool ContainsPoint(this RectTransform rectTransform, Vector2 point, float padding)
    {
        var rect = rectTransform.rect;
        var pivot = rectTransform.pivot;

        var left = -rect.width * pivot.x + padding;
        var right = rect.width * (1 - pivot.x) - padding;
        var bottom = -rect.height * pivot.y + padding;
        var top = rect.height * (1 - pivot.y) - padding;

        return (point.x >= left && point.x <= right && point.y >= bottom && point.y <= top);
    }


    /// <summary>
    /// Turns a pivot-relative point into a normalized pivot and shifts anchoredPosition by the same
    /// point, so an unscaled, unrotated rect stays put. Width 200, pivot.x 0.5 and point.x 50 give
    /// pos.x 150, pivot.x 0.75, and anchoredPosition.x up by 50. A zero-sized rect gives a
    /// non-finite pivot.
    /// </summary>
    public static void SetPivotFromLocalPoint(this RectTransform rectTransform, Vector2 point)
    {
        var pos = point + new Vector2(rectTransform.rect.width * rectTransform.pivot.x, rectTransform.rect.height * rectTransform.pivot.y);
        
        var pivot = new Vector2(pos.x / rectTransform.rect.width, pos.y / rectTransform.rect.height);

        rectTransform.pivot = pivot;
        rectTransform.anchoredPosition += point;
    }

    /// <summary>
    /// The position shift equals the pivot change times the size, so moving pivot.x from 0.5 to 1
    /// on width 100 adds 50 and keeps the rect in place at scale 1.
    /// </summary>
    public static void SetPivot(this RectTransform rectTransform, Vector2 pivot)
    {
        var delta = pivot - rectTransform.pivot;

        var newPos = new Vector2(delta.x * rectTransform.rect.width, delta.y * rectTransform.rect.height);

        rectTransform.pivot = pivot;
        rectTransform.anchoredPosition += newPos;
    }

    public static void KeepInsideParent(this RectTransform rectTransform)
    {
        //recttransform dimensions should be same as parent dimensions
        
        var parentRecttransform = rectTransform.parent.GetComponentInParent<RectTransform>(); ;
        rectTransform.KeepInsideParent(parentRecttransform);
    }   
    
    public static void KeepInsideParent(this RectTransform rectTransform, RectTransform parent)
    {
        //recttransform dimensions should be same as parent dimensions
        //if its the direct parent keeping inside wont work. (as rect bounds will always be same as its childs)
        var pos = rectTransform.anchoredPosition;

        // pleft and pright are the anchoredPosition values at which the rect's left edge meets the
        // parent's left and its right edge meets the parent's right. The checks below hold the
        // position between pright and pleft, so a rect larger than its parent keeps covering it:
        // parent width 100 and child width 200, both pivot 0.5, give pleft 50 and pright -50.
        var pleft = parent.Left() + rectTransform.rect.width * rectTransform.pivot.x;
        var pright = parent.Right() - rectTransform.rect.width * (1 - rectTransform.pivot.x);
        var pbottom = parent.Bottom() + rectTransform.rect.height * rectTransform.pivot.y;
        var ptop = parent.Top() - rectTransform.rect.height * (1 - rectTransform.pivot.y);

        if (pos.x > pleft) pos.x = pleft;
        if (pos.x < pright) pos.x = pright;
        if (pos.y > pbottom) pos.y = pbottom;
        if (pos.y < ptop) pos.y = ptop;

        rectTransform.anchoredPosition = pos;
    }

    public static void ResizeToFillParent(this RectTransform rectTransform)
    {
        var parentRect = rectTransform.transform.parent.gameObject.GetComponent<RectTransform>();
        float ratio;

        // localEulerAngles.z lies in [0, 360), so truncating and dividing by 90 gives the quarter
        // turn; even quarters compare width with width, odd ones compare width with the parent's
        // height, and 89.9 degrees counts as unrotated.
        if (Mathf.Abs((int)rectTransform.localEulerAngles.z) / 90 % 2 == 0)
        {
            // The smaller ratio is scaled to 1, so the rect covers the parent with the other side
            // overflowing: a 50x100 child in a 100x100 parent gives ratio 0.5 and becomes 100x200.
            // Dividing sizeDelta matches the rect size only when the anchors coincide.
            ratio = Mathf.Min(rectTransform.rect.width / parentRect.rect.width, rectTransform.rect.height / parentRect.rect.height);    
        }
        else
        {
            ratio = Mathf.Min(rectTransform.rect.width / parentRect.rect.height, rectTransform.rect.height / parentRect.rect.width);    
        }
        
        rectTransform.sizeDelta /= ratio;
    }   
    
    public static void ResizeToFillParentSide(this RectTransform rectTransform)
    {
        var parentRect = rectTransform.transform.parent.gameObject.GetComponent<RectTransform>();
        float ratio;

        if (Mathf.Abs((int)rectTransform.localEulerAngles.z) / 90 % 2 == 0)
        {
            // Using the larger ratio fits the rect inside the parent instead: a 200x100 child in a
            // 100x100 parent gives ratio 2 and becomes 100x50.
            ratio = Mathf.Max(rectTransform.rect.width / parentRect.rect.width, rectTransform.rect.height / parentRect.rect.height);    
        }
        else
        {
            ratio = Mathf.Max(rectTransform.rect.width / parentRect.rect.height, rectTransform.rect.height / parentRect.rect.width);    
        }
        
        rectTransform.sizeDelta /= ratio;
    }
    
    
}
