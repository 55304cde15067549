// Stand-in for .NET Framework's WSHttpContextBinding, which the WCF client package lacks: here the
// context, which workflow instance a message belongs to, travels in an HTTP cookie.
namespace System.ServiceModel
{
    public class WSHttpContextBinding : WSHttpBinding
    {
        public WSHttpContextBinding() : base(SecurityMode.None) { AllowCookies = true; }
    }
}
