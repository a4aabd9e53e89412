/*
 * Six content kinds numbered 0 to 5; an unset value reads as CaseStudyBlurb.
 */
namespace TELTATRO.CRM.Core.Domain.Collateral.Model.CollateralParts;

public enum ContentType
{
    CaseStudyBlurb,
    DemoDescription,
    PainPointResponse,
    ValueProp,
    FollowUpTemplate,
    Custom,
}
