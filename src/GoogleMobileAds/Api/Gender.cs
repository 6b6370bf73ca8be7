/*
 * Values for a person's gender, with an Unknown choice alongside Male and Female.
 */
namespace GoogleMobileAds.Api
{
    public enum Gender
    {
        Unknown,
        Male,
        Female
    }
}
