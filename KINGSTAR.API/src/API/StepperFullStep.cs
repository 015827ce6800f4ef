/*
 * Six step-count choices with no explicit values, so Step1000 is 0 and Step32000 is 5.
 */
namespace RennoLix.KINGSTAR.API
{
    public enum StepperFullStep
    {
        Step1000,
        Step2000,
        Step4000,
        Step8000,
        Step16000,
        Step32000
    }
}
