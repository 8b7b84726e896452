// Stand-in for Unity's legacy UnityEngine.Animation and AnimationClip: playing runs its clip's length on the game clock (no curves are applied).
namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        [SerializeField] private AnimationClip m_Animation;
        private float endsAt = float.NegativeInfinity;

        public AnimationClip clip { get { return m_Animation; } set { m_Animation = value; } }

        public bool isPlaying { get { return Time.time < endsAt; } }

        /// <summary>Starts the clip over; false when there is none.</summary>
        public bool Play()
        {
            if (m_Animation == null) return false;
            endsAt = Time.time + m_Animation.length;
            return true;
        }
    }

    public sealed class AnimationClip : Object
    {
        [SerializeField] private float m_Length;

        public float length { get { return m_Length; } }
    }
}
