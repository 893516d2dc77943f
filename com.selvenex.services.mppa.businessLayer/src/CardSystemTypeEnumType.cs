[System.SerializableAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
public enum CardSystemTypeEnumType
{
    VehicleCardA,
    DriverCardB,
    VehicleCardC,
    DriverCardC,
    ManagementCard,
    ManualInput,
    PetroPoint,
    TechnicianCard,
    LoyaltyCard,
    SingleWashCard
}
