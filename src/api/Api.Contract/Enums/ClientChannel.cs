namespace CYVITIX.Integration.Core.Enums;

/// <summary>The caller's client channel (OAuthStartRequest.ClientChannel). Mobile and Cloud+
/// mandate PKCE on the OAuth connect flow; the default Web channel does not.</summary>
public enum ClientChannel
{
    Web = 0,
    Mobile = 1,
    CloudPlus = 2
}
