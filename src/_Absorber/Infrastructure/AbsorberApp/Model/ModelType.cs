namespace _Absorber.Infrastructure.AbsorberApp.Model
{
    public enum ModelType
    {
        /// <summary>
        /// None is the default value of the enum, so an uninitialised field reads as None.
        /// </summary>
        None, 
        Personal,
        Vehicle,
        Helicopter,
        Drone,
        AerialVehicle,
        Static,
        Enemy
    }
}
