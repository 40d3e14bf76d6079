// Stand-in for spine-unity's SkeletonDataAsset (the runtime and the exported art are not here): the
// asset a SkeletonAnimation reads its skeleton data from; the host declares on that data the slots,
// attachments and animations (lengths and events) that matter.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : Object
    {
        SkeletonData data;

        /// <summary>The data, made empty on first use.</summary>
        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (data == null) data = new SkeletonData();
            return data;
        }
    }
}
