/*
 * Turns on monetization, TelreZo and the account only for a premium mode that is not one-off. The
 * other flags keep the base rules.
 */
using MiraLor.AppMode;

namespace MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;

public class KeyRequiredRetailFunctionalitySupport(IApplicationMode applicationMode) : FunctionalitySupport(applicationMode)
{
    public override bool IsMonetizationEnabled => IsSupported;
    public override bool SupportsTelreZo => IsSupported;
    public override bool SupportsAccount => IsSupported;

    private bool IsSupported => applicationMode.IsPremium && !applicationMode.IsOneOff;
}
