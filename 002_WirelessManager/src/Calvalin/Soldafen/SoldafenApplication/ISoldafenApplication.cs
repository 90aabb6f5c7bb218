namespace Calvalin.Soldafen.SoldafenApplication
{
    /// <summary>
    /// An application that EntryPoint starts
    /// </summary>
    public interface ISoldafenApplication
    {
        /// <summary>
        /// Runs the application until it ends
        /// </summary>
        /// <returns>0 if everything went OK, else minus any other value.</returns>
        int Run();
    }
}
