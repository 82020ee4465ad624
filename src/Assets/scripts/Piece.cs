using UnityEngine;

// A piece of the arena: the first living cat that touches it collects it, and it goes back to its pool.
public class Piece : MonoBehaviour
{
    public int score;

    void Update()
    {
        foreach (Cat cat in AIManager.Instance.cats)
        {
            if (cat.IsAlive() && Vector3.Distance(cat.transform.position, transform.position) <= cat.bodySize)
            {
                cat.Collect(this);
                gameObject.SetActive(false);
                return;
            }
        }
    }
}
