/*
 * Two small contracts: a custom sprite name owner and a parameterless initializer.
 */
namespace Zenlevel.HOG
{
    public interface ICustomSpriteOwner
    {
        string CustomSpriteName { get; }
    }

    public interface IHOGInitializable
    {
        void Initialize();
    }
}
