/*
 * Sets up a campaign game by passing the Campaign mode to the base and supplying a
 * CampaignPersistentGameData bound to this setup.
 */
using Quasar.GameUtils.Logic.Mode;

namespace AvatarPanic.Logic.Mode.Campaign
{
    class CampaignGameSetup : CommonGameSetup
    {
        public CampaignGameSetup():
            base(GameMode.Campaign)
            {
 
            }

        public override PersistentGameData SetupPersistentData()
        {
            return new CampaignPersistentGameData(this);
        }

    }
}
