using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Google.Protobuf;
using Google.Protobuf.Reflection;
namespace ValbeLia.Protos
{
    /// <summary>Forward error correction settings packet information</summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class SrtFec : IMessage<SrtFec>, IMessage, IEquatable<SrtFec>, IDeepCloneable<SrtFec>, IBufferMessage
    {
        /// <summary>Field number for the "cols" field.</summary>
        public const int ColsFieldNumber = 1;
        private int cols_;
        /// <summary>Field number for the "rows" field.</summary>
        public const int RowsFieldNumber = 2;
        private int rows_;

        /// <summary>Field number for the "layout" field.</summary>
        public const int LayoutFieldNumber = 3;
        private SrtFecLayout layout_ =  SrtFecLayout.Unspecified;

        /// <summary>Field number for the "arq" field.</summary>
        public const int ArqFieldNumber = 4;
        private SrtFecArq arq_ = SrtFecArq.Unspecified;
        private UnknownFieldSet _unknownFields;

        private static readonly MessageParser<SrtFec> _parser = new MessageParser<SrtFec>(() => new SrtFec());

        /// <summary>Gets the parser.</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<SrtFec> Parser { get { return _parser; } }

        /// <summary>Gets the descriptor for this message type.</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor { get { return global::ValbeLia.Protos.SharedReflection.Descriptor.MessageTypes[5]; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor {
            get { return Descriptor; }
        }

        /// <summary>Default constructor</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public SrtFec() { }

        /// <summary>Clone Constructor</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public SrtFec(SrtFec other) : this() {
            cols_ = other.cols_;
            rows_ = other.rows_;
            layout_ = other.layout_;
            arq_ = other.arq_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public SrtFec Clone() {
            return new SrtFec(this);
        }

        /// <summary>Number of columns</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int Cols {
            get { return cols_; }
            set {
                cols_ = value;
            }
        }

        /// <summary>Number of rows</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int Rows {
            get { return rows_; }
            set {
                rows_ = value;
            }
        }

        /// <summary>Forward error correction layout</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public SrtFecLayout Layout {
            get { return layout_; }
            set {
                layout_ = value;
            }
        }

        /// <summary>Forward error correction automatic repeat request</summary>
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public SrtFecArq Arq {
            get { return arq_; }
            set {
                arq_ = value;
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object? other) {
            return Equals(other as SrtFec);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(SrtFec? other) {
            if (other == null) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            if (Cols != other.Cols) return false;
            if (Rows != other.Rows) return false;
            if (Layout != other.Layout) return false;
            if (Arq != other.Arq) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode() {
            int hash = 1;
            if (Cols != 0) hash ^= Cols.GetHashCode();
            if (Rows != 0) hash ^= Rows.GetHashCode();
            if (Layout != SrtFecLayout.Unspecified) hash ^= Layout.GetHashCode();
            if (Arq != SrtFecArq.Unspecified) hash ^= Arq.GetHashCode();
            if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString() {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output) {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output) {
            if (Cols != 0) {
                output.WriteRawTag(8);
                output.WriteInt32(Cols);
            }
            if (Rows != 0) {
                output.WriteRawTag(16);
                output.WriteInt32(Rows);
            }
            if (Layout != SrtFecLayout.Unspecified) {
                output.WriteRawTag(24);
                output.WriteEnum((int) Layout);
            }
            if (Arq != SrtFecArq.Unspecified) {
                output.WriteRawTag(32);
                output.WriteEnum((int) Arq);
            }
            if (_unknownFields != null) {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize() {
            int size = 0;
            if (Cols != 0) {
                size += 1 + CodedOutputStream.ComputeInt32Size(Cols);
            }
            if (Rows != 0) {
                size += 1 + CodedOutputStream.ComputeInt32Size(Rows);
            }
            if (Layout != SrtFecLayout.Unspecified) {
                size += 1 + CodedOutputStream.ComputeEnumSize((int) Layout);
            }
            if (Arq != SrtFecArq.Unspecified) {
                size += 1 + CodedOutputStream.ComputeEnumSize((int) Arq);
            }
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(SrtFec? other) {
            if (other == null) {
                return;
            }
            if (other.Cols != 0) {
                Cols = other.Cols;
            }
            if (other.Rows != 0) {
                Rows = other.Rows;
            }
            if (other.Layout != SrtFecLayout.Unspecified) {
                Layout = other.Layout;
            }
            if (other.Arq != SrtFecArq.Unspecified) {
                Arq = other.Arq;
            }
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input) {
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input) {
            uint tag;
            while ((tag = input.ReadTag()) != 0) {
            if ((tag & 7) == 4) {
                return;
            }
            switch(tag) {
                default:
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                case 8: {
                    Cols = input.ReadInt32();
                    break;
                }
                case 16: {
                    Rows = input.ReadInt32();
                    break;
                }
                case 24: {
                    Layout = (SrtFecLayout) input.ReadEnum();
                    break;
                }
                case 32: {
                    Arq = (SrtFecArq) input.ReadEnum();
                    break;
                }
            }
            }
        }
    }
}
