// Stand-in of Spine's Unity runtime (Spine.Unity): a skeleton animation is drawn by the renderer,
// which the stand-in does not have, so the component only stands on its object.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour { }
}
