/*
 * Has no behaviour of its own; it only holds the tutorial's parent object in a public field.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour
{
    public GameObject tutorialParentObject;
}
