// The maker's console and debugger namespaces that AdManager, AdPlatformBase and TitleScene import; nothing in them is called.
namespace PRIRORA.Console
{
}

namespace PRIRORA.Debugger
{
}
