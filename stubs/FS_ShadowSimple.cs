// Stand-in for the FS_ShadowSimple shadow component: a Behaviour that draws nothing here and can be
// disabled.
using UnityEngine;

public class FS_ShadowSimple : MonoBehaviour
{
}
