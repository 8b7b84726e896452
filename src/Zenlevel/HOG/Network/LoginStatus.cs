/*
 * Login progress values: none, attempting, failed or succeeded, with None as zero.
 */
namespace Zenlevel.HOG.Network
{
    public enum LoginStatus
    {
        None = 0,
        Attempting,
        Failed,
        Succeded
    }
}
