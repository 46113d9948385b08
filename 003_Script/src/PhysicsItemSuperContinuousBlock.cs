using UnityEngine;

/// <summary>
/// Lays out a super continuous block against its neighbours, as ContinuousBlockCategory does for
/// continuous blocks: where two blocks of the same id touch, the border sides they share are
/// hidden, so touching blocks of one kind look like one shape. Every renderer but "middle" is a
/// border, and the side it covers is read from where it lies on the block. Neighbours are blocks
/// one world unit to the left, above, to the right or below.
/// </summary>
public class PhysicsItemSuperContinuousBlock : PhysicsItemBase
{
    /// <summary>
    /// Source id of the block kind; only blocks of the same id join.
    /// </summary>
    public int id;

    /// <summary>
    /// Side order left, up, right, down; the side facing index i is (i + 2) % 4.
    /// </summary>
    private static readonly Vector3[] sideDirections = { Vector3.left, Vector3.up, Vector3.right, Vector3.down };

    /// <summary>
    /// Lifted: this block shows all its borders again and every neighbour shows the side that
    /// faced it. Placed: this block and every neighbour hide the sides they share.
    /// </summary>
    public void Process(bool isLifted)
    {
        var blocks = FindObjectsOfType<PhysicsItemSuperContinuousBlock>();
        for (int side = 0; side < sideDirections.Length; side++)
        {
            var neighbour = FindNeighbour(blocks, sideDirections[side]);
            SetSideVisible(side, isLifted || neighbour == null);
            if (neighbour != null)
            {
                neighbour.SetSideVisible((side + 2) % 4, isLifted);
            }
        }
    }

    private PhysicsItemSuperContinuousBlock FindNeighbour(PhysicsItemSuperContinuousBlock[] blocks, Vector3 direction)
    {
        Vector3 target = transform.position + direction;
        foreach (var block in blocks)
        {
            if (block == this || !block.enabled || block.id != id)
            {
                continue;
            }

            Vector3 position = block.transform.position;
            if (Mathf.Abs(position.x - target.x) < 0.1f && Mathf.Abs(position.y - target.y) < 0.1f)
            {
                return block;
            }
        }

        return null;
    }

    private void SetSideVisible(int side, bool visible)
    {
        foreach (var meshRenderer in GetComponentsInChildren<MeshRenderer>(true))
        {
            if (meshRenderer.name != "middle" && GetSide(meshRenderer) == side)
            {
                meshRenderer.enabled = visible;
            }
        }
    }

    /// <summary>
    /// The side whose direction the renderer's centre lies in, seen from the block's centre; -1
    /// for a renderer centred on the block, which belongs to no one side.
    /// </summary>
    private int GetSide(Renderer border)
    {
        Vector3 offset = border.bounds.center - transform.position;
        if (Mathf.Abs(offset.x) < 0.01f && Mathf.Abs(offset.y) < 0.01f)
        {
            return -1;
        }

        if (Mathf.Abs(offset.x) >= Mathf.Abs(offset.y))
        {
            return offset.x < 0 ? 0 : 2;
        }

        return offset.y > 0 ? 1 : 3;
    }
}
