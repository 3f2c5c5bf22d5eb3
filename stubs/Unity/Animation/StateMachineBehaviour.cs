// Stand-in for UnityEngine.StateMachineBehaviour and AnimatorStateInfo (Unity engine animation
// module), written for this project's callers: the script attached to an Animator state, told when
// the state is entered, updated and left, and the description of that state.
namespace UnityEngine
{
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string name;

        internal AnimatorStateInfo(string name, float normalizedTime, float length)
        {
            this.name = name;
            this.normalizedTime = normalizedTime;
            this.length = length;
        }

        /// <summary>Time in the state divided by the state's length (1 for a state without length).</summary>
        public float normalizedTime { get; }
        public float length { get; }
        public int shortNameHash => Animator.StringToHash(name ?? "");
        public int fullPathHash => Animator.StringToHash("Base Layer." + name);

        /// <summary>True for the state's name or its path "Base Layer.name".</summary>
        public bool IsName(string stateName)
        {
            return name != null && (stateName == name || stateName == "Base Layer." + name);
        }
    }
}
