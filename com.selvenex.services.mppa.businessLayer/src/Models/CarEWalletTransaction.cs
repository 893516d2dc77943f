/*
 * Models a car e-wallet transaction record. CarEWalletTransactionDetails holds the ids, a
 * threshold, a status and CarEWalletActions, which has one slot for each action: start, confirm
 * start, stop, confirm stop, telemetry update and match. Each action pairs an execution time and
 * an executor, both as strings, with a payload of its own. Start carries vehicle state (mileage,
 * fuel level, position); confirm start carries a status with error details; confirm stop carries
 * price and fuel amount; telemetry carries fuel level; match carries a difference. Stop has no
 * payload.
 */
using System.Collections.Generic;
using System.Web;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    /// <summary>
    /// An action that was never set stays null, so code that reads this object checks each slot
    /// before using it.
    /// </summary>
    public class CarEWalletActions
    {
        public CarEWalletStartAction start { get; set; }
        public CarEWalletConfirmStartAction confirm_start { get; set; }
        public CarEWalletStopAction stop { get; set; }
        public CarEWalletConfirmStopAction confirm_stop { get; set; }
        public CarEWalletTelemetryUpdate telemetry_update { get; set; }
        public CarEWalletMatch match { get; set; }
    }

    /// <summary>
    /// Mileage, fuel level and position share one shape: a unit, a value and an event time that is
    /// kept as unparsed text.
    /// </summary>
    public class CarEWalletVehicleMileage
    {
        public string unit { get; set; }
        public decimal value { get; set; }
        public string event_time { get; set; }
    }

    public class CarEWalletVehicleFuelLevel
    {
        public string unit { get; set; }
        public decimal value { get; set; }
        public string event_time { get; set; }

    }

    public class CarEWalletVehiclePositionValue
    {
        public string type { get; set; }
        /// <summary>
        /// This is a public field, not a property, so code that reflects over properties alone will
        /// not see it.
        /// </summary>
        public List<decimal> coordinates;
    }

    public class CarEWalletVehiclePosition
    {
        public string unit { get; set; }
        /// <summary>
        /// Here value is a nested object holding a type and coordinates, not a decimal as in the
        /// other vehicle readings.
        /// </summary>
        public CarEWalletVehiclePositionValue value { get; set; }
        public string event_time { get; set; }

    }

    public class CarEWalletVehicleState
    {
        public CarEWalletVehicleMileage mileage { get; set; }
        public CarEWalletVehicleFuelLevel fuel_level { get; set; }
        public CarEWalletVehiclePosition position { get; set; }
    }

    public class CarEWalletStartPayload
    {
        public string pump_nr { get; set; }
        public string fuel_type { get; set; }
        public CarEWalletVehicleState vehicle_state { get; set; }
    }

    public class CarEWalletStartAction
    {
        public string execution_time { get; set; }
        public string executed_by { get; set; }
        public CarEWalletStartPayload payload { get; set; }
    }

    /// <summary>
    /// The error code and both descriptions are optional text, and this class does not tie their
    /// presence to the status.
    /// </summary>
    public class CarEWalletConfirmStartPayloadAdditionalData
    {
        public string error_code { get; set; }
        public string error_long_description { get; set; }
        public string error_short_description { get; set; }
    }

    public class CarEWalletConfirmStartPayload
    {
        public string status { get; set; }
        public CarEWalletConfirmStartPayloadAdditionalData additional_data { get; set; }
    }

    public class CarEWalletConfirmStartAction
    {
        public string execution_time { get; set; }
        public string executed_by { get; set; }
        public CarEWalletConfirmStartPayload payload { get; set; }
    }

    /// <summary>
    /// Records only who stopped the transaction and when; unlike the other actions it has no
    /// payload.
    /// </summary>
    public class CarEWalletStopAction
    {
        public string execution_time { get; set; }
        public string executed_by { get; set; }
    }

    public class CarEWalletPayloadFuelAmount
    {
        public string unit { get; set; }
        public decimal value { get; set; }
    }

    public class CarEWalletPriceFactors
    {
        public string name { get; set; }
        public string type { get; set; }
        public decimal value { get; set; }

    }

    /// <summary>
    /// The three amounts are stored as received; nothing here checks that total agrees with
    /// subtotal and price_factors.
    /// </summary>
    public class CarEWalletPayloadPrice
    {
        public string unit { get; set; }
        public decimal total { get; set; }
        public decimal unit_price { get; set; }
        public decimal subtotal { get; set; }
        public List<CarEWalletPriceFactors> price_factors { get; set; }
    }

    public class CarEWalletConfirmStopPayload
    {
        public CarEWalletPayloadPrice price { get; set; }
        public CarEWalletPayloadFuelAmount fuel_amount { get; set; }
        public string fuel_type_refuelled { get; set; }
    }

    public class CarEWalletConfirmStopAction
    {
        public string execution_time { get; set; }
        public string executed_by { get; set; }
        public CarEWalletConfirmStopPayload payload { get; set; }
    }

    /// <summary>
    /// Has the same fields as CarEWalletVehicleFuelLevel but is a separate type, so an instance of
    /// one cannot be assigned to the other. Values have to be copied field by field to move between
    /// them.
    /// </summary>
    public class CarEWalletTelemetryUpdateVehicleFuelLevel
    {
        public string unit { get; set; }
        public decimal value { get; set; }
        public string event_time { get; set; }

    }

    public class CarEWalletTelemetryUpdateVehicleState
    {
        public CarEWalletTelemetryUpdateVehicleFuelLevel fuel_level { get; set; }
    }

    public class CarEWalletTelemetryUpdatePayload
    {
        public CarEWalletTelemetryUpdateVehicleState vehicle_state { get; set; }
    }

    public class CarEWalletTelemetryUpdate
    {   
        public string execution_time { get; set; }
        public string executed_by { get; set; }
        public CarEWalletTelemetryUpdatePayload payload { get; set; }
    }

    public class CarEWalletMatchPayloadDifference
    {
        public string unit { get; set; }
        /// <summary>
        /// This value is text, unlike the decimal values elsewhere, so any number in it arrives
        /// unparsed.
        /// </summary>
        public string value { get; set; }
    }

    public class CareWalletMatchPayload
    {
        public CarEWalletMatchPayloadDifference difference { get; set; }
    }

    public class CarEWalletMatch
    {
        public string execution_time { get; set; }
        public string executed_by { get; set; }
        public CareWalletMatchPayload payload { get; set; }

    }

    public class CarEWalletTransactionDetails
    {
        public string business_transaction_id { get; set; }
        public string provider_id { get; set; }
        public string fleet_id { get; set; }
        public string site_id { get; set; }
        public string vehicle_id { get; set; }
        /// <summary>
        /// This is a double, while the money and fuel amounts are decimal, so it holds a binary
        /// floating-point value.
        /// </summary>
        public double threshold { get; set; }
        public string status { get; set; }
        public CarEWalletActions actions { get; set; }
        public string service_type { get; set; }

    }
}
