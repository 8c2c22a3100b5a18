/*
 * Licence states; Evaluation is 0, a default mode's value.
 */
namespace AlroViaLicenses
{
    public enum LicenseMode
    {
        Evaluation = 0,
        EvaluationExpired,
        Registered,
        Transferred
    }
}
