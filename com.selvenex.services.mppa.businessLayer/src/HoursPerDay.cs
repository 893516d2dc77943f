/*
 * Names the 24 hours in 12-hour form; each value equals its 24-hour clock hour, so TwelveAM is 0
 * and OnePM is 13.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public enum HoursPerDay
    {
        TwelveAM,
        OneAM,
        TwoAM,
        ThreeAM,
        FourAM,
        FiveAM,
        SixAM,
        SevenAM,
        EightAM,
        NineAM,
        TenAM,
        ElevenAM,
        TwelvePM,
        OnePM,
        TwoPM,
        ThreePM,
        FourPM,
        FivePM,
        SixPM,
        SevenPM,
        EightPM,
        NinePM,
        TenPM,
        ElevenPM
    }
}
