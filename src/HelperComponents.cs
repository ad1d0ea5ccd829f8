/*
 * Empty MonoBehaviour with no fields or methods; attaching it adds no behaviour.
 */
using DG.Tweening;
using UnityEngine;

public class HelperComponents : MonoBehaviour
{
}
