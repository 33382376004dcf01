/*
 * Gathers the add-in's fixed web addresses and user-facing texts behind one object. The link
 * addresses are parsed into Uri objects once, when the service is constructed, and kept for its
 * lifetime. The mail-to link and all text properties read their resources again on every access.
 * Addresses come from ConstantResources, while most texts come from Properties.Resources.
 */
using Brivodex.AddIn.Core.Properties;
using System;
using ConstantResources = Brivodex.AddIn.Core.Properties.ConstantResources;

namespace Brivodex.AddIn.Core
{
    public class ConstantResourceService
    {
        public Uri FeedbackMailToUri {
            get
            {
                var email = ConstantResources.Brivodex_Feedback_MailToRecipient;
                var subject = Properties.Resources.Brivodex_Feedback_MailToSubject;
                var body = Properties.Resources.Brivodex_Feedback_MailToBody;

                // Only the subject and body are escaped, so spaces and line breaks in them become
                // percent codes. The recipient is inserted as it stands.
                return new Uri($"mailto:{email}?subject={Uri.EscapeDataString(subject)}&body={Uri.EscapeDataString(body)}");
            }
        }

        /// <summary>
        /// These initializers run in the constructor. A malformed address string therefore makes
        /// constructing the service throw, instead of failing later when the property is read.
        /// </summary>
        public Uri UserRegistrationUri { get; } = new Uri(ConstantResources.Brivodex_RegistrationUri);
        public Uri ManufacturingProfileUri { get; } = new Uri(ConstantResources.Brivodex_ManufacturingProfileUri);
        public Uri SubscriptionUri { get; } = new Uri(ConstantResources.Brivodex_SubscriptionPlanUri);
        public Uri EulaUri { get; } = new Uri(ConstantResources.Brivodex_EulaUri);
        public Uri HelpUri { get; } = new Uri(ConstantResources.Brivodex_HelpUri);
        public Uri DownloadsUri { get; } = new Uri(ConstantResources.Brivodex_DownloadsUri);
        public Uri ChangelogUri { get; } = new Uri(ConstantResources.Brivodex_ChangelogUri);

        public string OptimizationPotentialText => Properties.Resources.Optimization_Potential;
        public string NoOptimizationPotentialText => Properties.Resources.Optimization_NoPotential;
        public string OptimizationPotentialExplanation => Properties.Resources.Optimization_PotentialExplanation;
        public string NoOptimizationPotentialExplanation => Properties.Resources.Optimization_NoPotentialExplanation;
        public string OptimizationPendingText => Properties.Resources.Optimization_PendingText;
        /// <summary>
        /// Unlike the other texts here, this one comes from ConstantResources rather than
        /// Properties.Resources.
        /// </summary>
        public string OptimizationUpgradeHint => ConstantResources.Optimization_UpgradeHint_Text;

        public string AnalysisPartTypeError => Properties.Resources.Analysis_PartTypeError;

        public string AnalysisResultUnavailableError => Properties.Resources.Analysis_ResultUnavailableError;

        public string Unavailable => Properties.Resources.Analysis_Unavailable;
    }
}
