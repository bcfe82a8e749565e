using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(PolygonCollider2D))]
public class UIPolygon : Image
{
    protected UIPolygon()
    {
        useLegacyMeshGeneration = true;
    }

    private PolygonCollider2D _polygon;

    private PolygonCollider2D polygon
    {
        get
        {
            if (_polygon == null) _polygon = GetComponent<PolygonCollider2D>();
            return _polygon;
        }
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        // Draws nothing. The component serves only as a raycast target shaped by the collider.
        vh.Clear();
    }

    public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        // Only points inside the collider in world space count as hits, so clicks outside the
        // polygon pass through. On an overlay canvas there is no camera and screen points are
        // world points.
        return polygon.OverlapPoint(eventCamera != null ? eventCamera.ScreenToWorldPoint(screenPoint) : (Vector3)screenPoint);
    }
}
