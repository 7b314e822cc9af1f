namespace Qualavo.Mobile.Shared.Services
{
    public interface IQualavoDependencyService
    {
        /// <summary>
        /// Registers an already built instance under type T, unlike the parameterless overload,
        /// which maps T to an implementation type.
        /// </summary>
        void Register<T>(T registrationItem)
            where T : class;

        /// <summary>
        /// When the given type is requested, return an instance of the mapped class
        /// </summary>
        /// <typeparam name="T">Interface or abstract class to be mapped</typeparam>
        /// <typeparam name="TImpl">Implementation to be mapped</typeparam>
        void Register<T, TImpl>()
            where T : class
            where TImpl : class, T;

        /// <summary>
        /// Return an instance of type T
        /// </summary>
        /// <typeparam name="T">The type of instance to be returned</typeparam>
        T Get<T>()
            where T : class;
    }
}
