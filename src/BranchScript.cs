using UnityEngine;

/// <summary>
/// Sits on the root of each platform: its id, and its rotation index on the column, 1 to 4 for
/// 0, 90, 180 and 270 degrees.
/// </summary>
public class BranchScript : MonoBehaviour
{
    public int branchId;
    public int rotIndex;

    /// <summary>
    /// Turns the platform a quarter: right by -90 degrees, stepping the index down, left by +90
    /// degrees, stepping it up; the index wraps within 1 to 4.
    /// </summary>
    public void RotateBranch(bool right)
    {
        Vector3 eulerAngles = transform.eulerAngles;
        eulerAngles.y += right ? -90 : 90;
        transform.eulerAngles = eulerAngles;

        rotIndex += right ? -1 : 1;
        rotIndex = rotIndex == 0 ? 4 : rotIndex;
        rotIndex = rotIndex == 5 ? 1 : rotIndex;
    }
}
