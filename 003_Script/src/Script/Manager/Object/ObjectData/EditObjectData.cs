/*
 * Edit-time object data that adds a binding flag and a generic Copy, which clones the object
 * through a JSON round-trip into any CommonObjectData type.
 */
namespace Script.Manager.Object.ObjectData
{
    using System;
    using Newtonsoft.Json;
    using UgcCore.ObjectCore.Data;

    public class EditObjectData : CommonObjectData
    {
        public bool IsBinding;

        /// <summary>
        /// Writes this instance as JSON and reads it back as T, so T may be another
        /// CommonObjectData type and fields T lacks are dropped. Returns null if any step throws.
        /// </summary>
        public T Copy<T>() where T : CommonObjectData
        {
            try
            {
                var settings = new JsonSerializerSettings
                {
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                    DateFormatHandling = DateFormatHandling.IsoDateFormat
                };
                // Runs the serialize hook on the source before writing; the copy gets the matching
                // after-deserialize hook.
                OnBeforeSerialize();

                var copy = JsonConvert.DeserializeObject<T>(
                    JsonConvert.SerializeObject(this, settings));

                copy.OnAfterDeserialize();

                return copy;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
