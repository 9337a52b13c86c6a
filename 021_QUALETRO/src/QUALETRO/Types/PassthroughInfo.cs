/*
 * Describes a pass-through monitor connector as a ServiceStack API type: whether the connector
 * exists, whether a monitor is attached, and that monitor's manufacturer, model and preferred
 * video mode. Equality is layered. The monitor flag counts only on capable hardware, and the
 * identity fields count only when a monitor is present, so unused fields never make two reports
 * differ. GetHashCode follows the same layers, and DeepClone copies every member, cloning the
 * video mode.
 */
using ServiceStack;
using System;

namespace QUALETRO.Types
{
    /// <summary>
    /// The Api and ApiMember attributes supply these names and descriptions to ServiceStack's
    /// service metadata.
    /// </summary>
    [Api("Pass-through Monitor Information")]
    public class PassthroughInfo : IEquatable<PassthroughInfo>, IDeepCloneable
    {
        [ApiMemberAttribute(Name = "IsPassthroughCapable", Description = "Value indicating whether a pass-through connector exists.")]
        public bool IsPassthroughCapable { get; set; }
        [ApiMemberAttribute(Name = "MonitorIsPresent", Description = "Value indicating whether a monitor is attached to the pass-through connector.")]
        public bool MonitorIsPresent { get; set; }
        [ApiMemberAttribute(Name = "Manufacturer", Description = "Attached monitor manufacturer.")]
        public string Manufacturer { get; set; }
        [ApiMemberAttribute(Name = "Model", Description = "Attached monitor model.")]
        public string Model { get; set; }
        [ApiMemberAttribute(Name = "PreferredMode", Description = "Attached monitor preferred mode.")]
        public VideoMode PreferredMode { get; set; }

        public static bool operator ==(PassthroughInfo left, PassthroughInfo right)
        {
            // check if both parameter references are the same value
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            // check if either of the parameters is null
            if (left is null || right is null)
            {
                return false;
            }

            // since this works, we can invoke by simply calling op_equals on the first operand.
            return left.Equals(right);
        }

        public static bool operator !=(PassthroughInfo left, PassthroughInfo right)
        {
            // return just the opposite of the overloaded == operator for complete API compatibility.
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PassthroughInfo);
        }

        public bool Equals(PassthroughInfo other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (GetType() != other.GetType())
            {
                return false;
            }

            // Example: two reports with IsPassthroughCapable false are equal even if only one
            // names a manufacturer. When both are capable and neither has a monitor, Manufacturer,
            // Model and PreferredMode are ignored.
            var equals = this.IsPassthroughCapable == other.IsPassthroughCapable;
            if (equals && this.IsPassthroughCapable)
            {
                equals = this.MonitorIsPresent == other.MonitorIsPresent;
            }
            // equals can still be true here only if both flags matched, so checking this
            // instance's flags is enough to know both sides have a monitor.
            if (equals && this.IsPassthroughCapable && this.MonitorIsPresent)
            {
                // Strings compare by value, and PreferredMode uses VideoMode's == operator.
                equals = this.Manufacturer == other.Manufacturer &&
                    this.Model == other.Model &&
                    this.PreferredMode == other.PreferredMode;
            }

            return equals;
        }

        public override int GetHashCode()
        {
            int hashCode = IsPassthroughCapable.GetHashCode();
            // MonitorIsPresent and the identity fields enter the hash only under the same
            // conditions Equals compares them, so fields that Equals ignores cannot change the
            // hash.
            hashCode = ((hashCode << 2) | (hashCode >> 30)) + (IsPassthroughCapable ? MonitorIsPresent.GetHashCode() : 0);

            if (this.IsPassthroughCapable && this.MonitorIsPresent)
            {
                hashCode = ((hashCode << 2) | (hashCode >> 30)) + Manufacturer?.GetHashCode() ?? 0;
                hashCode = ((hashCode << 2) | (hashCode >> 30)) + Model?.GetHashCode() ?? 0;
                hashCode = ((hashCode << 2) | (hashCode >> 30)) + PreferredMode?.GetHashCode() ?? 0;
            }

            return hashCode;
        }

        public override string ToString()
        {
            // Null strings and a null mode print as placeholders; the flags print whatever they
            // hold, even when the connector is not capable.
            return String.Format(System.Globalization.CultureInfo.InvariantCulture,
                "Passthrough capable = {0}, Monitor present = {1} , Manufaturer = {2}, Model = {3}, PreferredMode = {4}",
                IsPassthroughCapable, MonitorIsPresent, Manufacturer ?? "missing", Model ?? "missing", PreferredMode?.ToString() ?? "missing!");
        }

        public virtual object DeepClone()
        {
            var clone = new PassthroughInfo();
            clone.IsPassthroughCapable = IsPassthroughCapable;
            clone.MonitorIsPresent = MonitorIsPresent;
            // Strings are assigned directly, while PreferredMode is cloned through its own
            // DeepClone and stays null when unset.
            clone.Manufacturer = Manufacturer;
            clone.Model = Model;
            clone.PreferredMode = PreferredMode?.DeepClone() as VideoMode;

            return clone;
        }
    }
}
