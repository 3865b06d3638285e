/*
 * Component fields holding a selected pack number and stage number.
 */
using UnityEngine;

public class Message : MonoBehaviour
{
    public int selectedPack;
    public int selectedStage;
}
