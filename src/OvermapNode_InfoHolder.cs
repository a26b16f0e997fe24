/*
 * Attaches one OvermapNode_Info to a scene object, serialized by Unity.
 */
using UnityEngine;

public class OvermapNode_InfoHolder : MonoBehaviour
{

    public OvermapNode_Info overmapNodeInfo;

}
