/*
 * Holds a vehicle record with short TRANSPORT_ID and DRIVER_ID fields. DRIVER_NAME and
 * TRANSPORT_NAME carry no IsSave mark, and IS_ACTIVE starts true.
 */
using valbemexBlazor;
using System.ComponentModel.DataAnnotations;

namespace zenlaFen.Model;

public class M_VEHICLE
{
    [Key]
    public short ID { get; set; }
    [IsSave()]
    public string? VEHICLE_NAME { get; set; }
    [IsSave()]
    public string? VEHICLE_NO { get; set; }
    [IsSave()]
    public byte VEHICLE_TYPE { get; set; }
    [IsSave()]
    public short TRANSPORT_ID { get; set; }
    [IsSave()]
    public short DRIVER_ID { get; set; }
    [IsSave()]
    public bool IS_ACTIVE { get; set; } = true;

    public string? DRIVER_NAME { get; set; }
    public string? TRANSPORT_NAME { get; set; }
}
