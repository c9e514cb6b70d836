using UnityEngine;

/// <summary>
/// A cell the fox can stand on; a cell without it (a hole) drops the fox.
/// </summary>
public class NormalCell : MonoBehaviour
{
}
