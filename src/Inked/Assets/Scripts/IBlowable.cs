using UnityEngine;

/// <summary>
/// Something a drawn blower (Blower) can blow.
/// blowerRot is the blower's quarter turn: 0 blows toward Vector3.back, 1 left, 2 forward, 3 right.
/// </summary>
public interface IBlowable
{
    void OnBlow(Vector3 blowerPos, int blowerRot);
}
