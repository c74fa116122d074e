/*
 * Holds the update preference flag IsUpdateShiningBranch and nothing else.
 */
namespace Common.Updater
{
    public class UpdateSettings
    {
        public bool IsUpdateShiningBranch { get; set; }
    }
}
