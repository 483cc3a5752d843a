// The namespaces that AnimationLib imports; it calls nothing from them, so they hold nothing yet.
namespace PRIRORA.Animation.Interpolation { }
namespace PRIRORA.Audio { }
namespace Assets.Scripts.SceneManaging { }
