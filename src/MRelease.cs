/*
 * Sets to null every reference-typed instance field of an object, public or private, walking from
 * its runtime type up through each base class; value-type fields are left as they are.
 */
using System.Reflection;


public class MRelease {
    public static void ClearAllObjectPoint(object obj) {
        if (obj == null) return;
        for (var type = obj.GetType(); type != null; type = type.BaseType) {
            FieldInfo[] fields = type.GetFields(BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic);
            foreach (var field in fields) {
                if (field.FieldType.IsClass) {
                    field.SetValue(obj, null);
                }
            }
        }
    }
}
