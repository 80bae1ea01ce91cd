using UnityEngine;

/// <summary>
/// Slot on Model for a model's mecanim event data; the events themselves are read from the mdata
/// table by ModelTemplate.
/// </summary>
public class MagiMecanimEventData : MonoBehaviour
{
}
