namespace CALDEZO.Tests
{
    public static class ObjectExtensions
    {
        /// <summary>Sets a private serialized field, as the inspector does; the start's Inspector does the work.</summary>
        public static void SetPrivateField<T>(this object target, T value, string fieldName) => target.With(fieldName, value);
    }
}
