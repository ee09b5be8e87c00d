/*
 * Always hides the AI paraphraser. The other flags follow the base rules.
 */
using MiraLor.AppMode;

namespace MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;

public class OneOffUpsellFunctionalitySupport(IApplicationMode applicationMode) : FunctionalitySupport(applicationMode)
{
    public override bool SupportsAIParaphraser => false;
}
