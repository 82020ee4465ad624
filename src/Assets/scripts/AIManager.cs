/*
 * Steers each living cat in cats, except the player, one frame's step toward its nearest target:
 * another living cat that is not invisible, or an active pooled piece. It then has the cat try a
 * punch. The cats list is shared with Cat, whose Hit and spin search it for victims. Pieces come
 * from PoolManager's "Piece" pool.
 */
using System.Collections.Generic;
using UnityEngine;

// Moves every living cat but the player toward the nearest cat (not an invisible one) or piece, and punches a cat in reach.
public class AIManager : MonoBehaviour
{
    public static AIManager Instance;

    public List<Cat> cats = new List<Cat>();

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        List<GameObject> pieces = PoolManager.Instance.poolDictionary["Piece"];

        for (int i = 0; i < cats.Count; i++)
        {
            Cat cat = cats[i];

            if (cat == GameManager.Instance.player || !cat.IsAlive())
                continue;

            Vector3 position = cat.transform.position;
            Vector3 target = position;
            // If no target is found, target stays at the cat's own position. The cat then gets a
            // zero direction and stands still, though it still tries to punch.
            float nearest = float.MaxValue;

            foreach (Cat other in cats)
            {
                float distance = Vector3.Distance(other.transform.position, position);

                if (other != cat && other.IsAlive() && !other.IsUsing(SkinController.SkillType.INVISIBLE) && distance < nearest)
                {
                    target = other.transform.position;
                    nearest = distance;
                }
            }

            // Pieces are compared after cats using a strict <, so a piece at exactly the same
            // distance as a cat loses to the cat.
            foreach (GameObject piece in pieces)
            {
                float distance = Vector3.Distance(piece.transform.position, position);

                if (piece.activeSelf && distance < nearest)
                {
                    target = piece.transform.position;
                    nearest = distance;
                }
            }

            cat.Move((target - position).normalized);
            cat.Punch();
        }
    }
}
