using System.Collections;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace ValbeLia.Drift;


public static partial class ConfigurationDiff
{
	private sealed class Comparer
	{
		private Func<string, bool> supports;


		public Comparer(Func<string, bool> supports)
		{
			this.supports = supports;
		}


		private bool Compared(FieldDescriptor field)
		{
			string Name = field.ContainingType.FullName + "." + field.Name;
			// The key has the form "<type full name>.<field name>", the same form used for the
			// CoreDefaults lookup.
			return !RuntimeFields.Contains(Name) && supports(Name);
		}


		/// <summary>
		/// Lists the fields whose values differ between two items, descending
		/// into nested messages that are set on both sides.
		/// </summary>
		public List<FieldChange> Diff(IMessage a, IMessage b, string prefix)
		{
			List<FieldChange> Out = [];

			// Field-number order keeps the output order stable between runs.
			foreach (FieldDescriptor Field in a.Descriptor.Fields.InFieldNumberOrder()) {
				if (!Compared(Field)) {
					continue;
				}

				string Name = prefix.Length == 0 ? Field.Name : prefix + "." + Field.Name;

				// Descends only when the nested message is set on both sides. If one side is
				// unset, the whole message is compared as one canonical string against "(not
				// set)".
				if (!Field.IsRepeated && !Field.IsMap && Field.FieldType == FieldType.Message && Field.Accessor.GetValue(a) is IMessage MessageA && Field.Accessor.GetValue(b) is IMessage MessageB) {
					Out.AddRange(Diff(MessageA, MessageB, Name));
					continue;
				}

				string? ValueA = Value(a, Field);
				string? ValueB = Value(b, Field);
				if (ValueA != ValueB) {
					Out.Add(new FieldChange(Name, ValueA ?? "(not set)", ValueB ?? "(not set)"));
				}
			}

			return Out;
		}


		/// <summary>
		/// Everything an item says, for an item that exists on only one side.
		/// </summary>
		public List<FieldChange> Describe(IMessage Item, bool admin)
		{
			List<FieldChange> Out = [];
			foreach (FieldDescriptor Field in Item.Descriptor.Fields.InFieldNumberOrder()) {
				if (!Compared(Field)) {
					continue;
				}

				string? Value = this.Value(Item, Field);
				if (Value != null) {
					// With admin the value goes in the first slot of FieldChange, otherwise in the
					// second.
					Out.Add(admin ? new FieldChange(Field.Name, Value, null) : new FieldChange(Field.Name, null, Value));
				}
			}
			return Out;
		}


		/// <summary>
		/// A canonical string for a field's value, or null when it is at its
		/// default and its presence is not tracked. This is what lets two
		/// snapshots that both defaulted a field agree when one leaves it off
		/// the wire.
		/// </summary>
		private string? Value(IMessage message, FieldDescriptor field)
		{
			// A field with tracked presence that is unset counts as not set, even if its default
			// would format the same as an explicit zero.
			if (field.HasPresence && !field.Accessor.HasValue(message)) {
				return null;
			}

			object? Value = field.Accessor.GetValue(message);

			if (field.IsMap) {
				IDictionary Map = (IDictionary)Value!;
				if (Map.Count == 0) {
					return null;
				}

				// Field number 2 of a map entry is its value. Sorting the entries ordinally makes
				// the text independent of the dictionary's key order.
				IOrderedEnumerable<string> Entries = Map.Keys.Cast<object>()
					.Select(k => Convert.ToString(k, System.Globalization.CultureInfo.InvariantCulture) + ": " + Format(field.MessageType.FindFieldByNumber(2), Map[k]))
					.Order(StringComparer.Ordinal);
				return "{" + string.Join(", ", Entries) + "}";
			}

			if (field.IsRepeated) {
				List<object?> Items = ((IList)Value!).Cast<object?>().ToList();
				// A repeated scalar list holding only defaults counts as not set, like an empty
				// list. Repeated messages are never treated this way.
				if (Items.Count == 0 || (field.FieldType != FieldType.Message && Items.All(v => IsDefault(field, v)))) {
					return null;
				}

				List<string> Strings = [.. Items.Select(v => Format(field, v))];

				// Repeated messages are compared without regard to the order
				// they happen to be listed in.
				if (field.FieldType == FieldType.Message) {
					Strings.Sort(StringComparer.Ordinal);
				}

				return "[" + string.Join("; ", Strings) + "]";
			}

			string Text = Format(field, Value);

			// Some defaults are not the zero value. The core reports one of them
			// even when the field was left unset, so that value counts as not
			// set.
			if (CoreDefaults.TryGetValue(field.ContainingType.FullName + "." + field.Name, out string? Default) && Text == Default) {
				return null;
			}

			// Without presence tracking, a zero or empty value cannot be told apart from an absent
			// one, so both become null.
			return !field.HasPresence && IsDefault(field, Value) ? null : Text;
		}


		private string Format(FieldDescriptor field, object? value)
		{
			return field.FieldType switch
			{
				FieldType.Message => value is IMessage M ? Canonical(M) : "",
				FieldType.Enum => field.EnumType.FindValueByNumber(Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture))?.Name ?? Convert.ToString(Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture),
				FieldType.Bytes => ((ByteString)value!).ToBase64(),
				FieldType.Float => ((float)value!).ToString("R", System.Globalization.CultureInfo.InvariantCulture),
				FieldType.Double => ((double)value!).ToString("R", System.Globalization.CultureInfo.InvariantCulture),
				FieldType.Bool => (bool)value! ? "true" : "false",
				_ => Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) ?? ""
			};
		}


		private string Canonical(IMessage message)
		{
			// Uses the same not-set rules as top-level fields, so a nested message with only
			// defaults becomes "{}".
			IEnumerable<string> Parts = message.Descriptor.Fields.InFieldNumberOrder()
				.Where(Compared)
				.Select(f => (f.Name, Value(message, f)))
				.Where(p => p.Item2 != null)
				.Select(p => p.Name + ": " + p.Item2);
			return "{" + string.Join(", ", Parts) + "}";
		}


		private static bool IsDefault(FieldDescriptor field, object? value)
		{
			return field.FieldType switch
			{
				FieldType.Message => value == null,
				FieldType.String => string.IsNullOrEmpty((string?)value),
				FieldType.Bytes => ((ByteString?)value)?.IsEmpty ?? true,
				FieldType.Bool => !(bool)value!,
				FieldType.Enum => Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture) == 0,
				FieldType.Float => (float)value! == 0,
				FieldType.Double => (double)value! == 0,
				_ => Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture) == 0
			};
		}


		/// <summary>
		/// The value at a dotted path of field names, as text, or an empty
		/// string when the path does not lead to a field.
		/// </summary>
		public static string FormatScalarPath(IMessage message, string path)
		{
			IMessage? Current = message;
			string[] Parts = path.Split('.');

			for (int I = 0; I < Parts.Length; I++) {
				FieldDescriptor? Field = Current?.Descriptor.FindFieldByName(Parts[I]);
				if (Field == null || Current == null) {
					return "";
				}

				object? Value = Field.Accessor.GetValue(Current);
				if (I < Parts.Length - 1) {
					// A non-message value along the path becomes null, and the next step then
					// returns "".
					Current = Value as IMessage;
				}
				else {
					return Field.FieldType == FieldType.Enum
						? Field.EnumType.FindValueByNumber(Convert.ToInt32(Value, System.Globalization.CultureInfo.InvariantCulture))?.Name ?? Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture) ?? ""
						: Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture) ?? "";
				}
			}

			return "";
		}
	}
}
