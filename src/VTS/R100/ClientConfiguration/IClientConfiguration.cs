/*
 * Declares one lookup that returns configuration text for a named client and application.
 */
namespace Galsabex.Payments.VTS.R100.ClientConfiguration
{
    public interface IClientConfiguration
    {
        string ReadApplicationConfig(string client, string application);
    }
}
