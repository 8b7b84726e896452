namespace Zenlevel.HOG.Scenes
{
    public interface ISceneLoaderAsyncOp
    {
        float Progress { get; }

        void Start();

        /// <summary>
        /// Should be called at least once before completion.
        /// </summary>
        void Update();

        bool IsDone();
        void Done();
    }
}
