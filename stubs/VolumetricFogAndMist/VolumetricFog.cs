// Stand-in for Volumetric Fog & Mist (VolumetricFogAndMist): fog settings kept, no fog rendered.
using UnityEngine;

namespace VolumetricFogAndMist
{
    public enum FOG_AREA_FOLLOW_MODE { FullXYZ, RestrictToXZPlane }

    public class VolumetricFog : MonoBehaviour
    {
        public float alpha = 1f;
        public FOG_AREA_FOLLOW_MODE fogAreaFollowMode;
        public GameObject fogAreaCenter;
        public VolumetricFogProfile profile;
        public float fogAreaRadius;
        public float fogVoidRadius;
        public float fogVoidFallOff = 1f;
    }

    public class VolumetricFogProfile : ScriptableObject { }
}
