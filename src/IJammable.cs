/*
 * Contract for something at a position that can start and stop being jammed.
 */
using UnityEngine;

public interface IJammable {

    void StartJamming();

    void StopJamming();

    Vector3 GetPosition();
}
