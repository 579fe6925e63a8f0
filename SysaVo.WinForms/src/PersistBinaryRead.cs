namespace SysaVo.WinForms.Internal {
    using System;
    using System.IO;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Reflection;

    /// <summary>A support class that provides means for reading objects from a stream using a binary format.</summary>
    [CLSCompliant(false)]
    public sealed class PersistBinaryRead : PersistBinaryBase, IPersistReader {
        private BinaryReader mReader;
        private Dictionary<long, object> mPersisted;
        private long mLastId;
        private string mSignature;
        private bool mMatch;

        /// <summary>Initializes a new instance of the PersistBinaryRead class with the specified stream.</summary>
        /// <param name="stream">The input stream.</param>
        public PersistBinaryRead(Stream stream) : this(new BinaryReader(stream)) {
        }

        /// <summary>Initializes a new instance of the PersistBinaryRead class with the specified reader.</summary>
        /// <param name="reader">The binary reader.</param>
        public PersistBinaryRead(BinaryReader reader) {
            MatchAssembly = true;
            mReader = reader;
            mPersisted = new Dictionary<long, object>();
        }

        /// <summary>Gets or sets a value specifying whether the reader's assembly should match the resolved assembly.</summary>
        public bool MatchAssembly { get { return mMatch; } set { mMatch = value; } }

        /// <summary>Reads data with the specified name to a Boolean variable.</summary>
        /// <param name="propertyName">The name of the data.</param>
        /// <param name="value">The variable to read the data into.</param>
        /// <returns>Returns true if the data was successfully read; otherwise, false.</returns>
        public bool Read(string propertyName, ref bool value) { value = mReader.ReadBoolean(); return true; }
        /// <summary>Reads data with the specified name to a byte variable.</summary>
        /// <param name="propertyName">The name of the data.</param>
        /// <param name="value">The variable to read the data into.</param>
        /// <returns>Returns true if the data was successfully read; otherwise, false.</returns>
        public bool Read(string propertyName, ref byte value) { value = mReader.ReadByte(); return true; }
        /// <summary>Reads data with the specified name to a short variable.</summary>
        /// <param name="propertyName">The name of the data.</param>
        /// <param name="value">The variable to read the data into.</param>
        /// <returns>Returns true if the data was successfully read; otherwise, false.</returns>
        public bool Read(string propertyName, ref short value) { value = mReader.ReadInt16(); return true; }
        /// <summary>Reads data with the specified namee to a ushort variabble.</summary>
        /// <param name="propertyName">The name of the data.</param>
        /// <param name="value">The variable to read the data into.</param>
        /// <returns>Returns true if the data was successfully read; otherwise, false.</returns>
        public bool Read(string propertyName, ref ushort value) { value = mReader.ReadUInt16(); return true; }
        /// <summary>Reads data with the specified name to a int variabble.</summary>
        /// <param name="propertyName">The name of the data.</param>
        /// <param name="value">The variable to read the data into.</param>
        /// <returns>Returns true if the data was successfully read; otherwise, false.</returns>
        public bool Read(string propertyName, ref int value) { value = mReader.ReadInt32(); return true; }
        /// <summary>Reads data with the specified name to a uint variabble.</summary>
        /// <param name="propertyName">The name of the data.</param>
        /// <param name="value">The variable to read the data into.</param>
        /// <returns>Returns true if the data was successfully read; otherwise, false.</returns>
        public bool Read(string propertyName, ref uint value) { value = mReader.ReadUInt32(); return true; }
        /// <summary>Reads data with the specified name to a long variable.</summary>
        /// <param name="propertyName">The name of the data.</param>
        /// <param name="value">The variable to read the data into.</param>
        /// <returns>Returns true if the data was successfully read; otherwise, false.</returns>
        public bool Read(string propertyName, ref long value) { value = mReader.ReadInt64(); return true; }
        /// <summary>Reads data with the specified name to a ulong variable.</summary>
        /// <param name="propertyName">The name of the data.</param>
        /// <param name="value">The variable to read the data into.</param>
        /// <returns>Returns true if the data was successfully read; otherwise, false.</returns>
        public bool Read(string propertyName, ref ulong value) { value = mReader.ReadUInt64(); return true; }
        /// <summary>Reads data with the specified name to a double variable.</summary>
        /// <param name="propertyName">The name of the data.</param>
        /// <param name="value">The variable to read the data into.</param>
        /// <returns>Returns true if the data was successfully read; otherwise, false.</returns>
        public bool Read(string propertyName, ref double value) { value = mReader.ReadDouble(); return true; }
        /// <summary>Reads data with the specified name to a float variable.</summary>
        /// <param name="propertyName">The name of the data.</param>
        /// <param name="value">The variable to read the data into.</param>
        /// <returns>Returns true if the data was successfully read; otherwise, false.</returns>
        public bool Read(string propertyName, ref float value) { value = mReader.ReadSingle(); return true; }
        /// <summary>Reads data with the specified name to a string variable.</summary>
        /// <param name="propertyName">The name of the data.</param>
        /// <param name="value">The variable to read the data into.</param>
        /// <returns>Returns true if the data was successfully read; otherwise, false.</returns>
        public bool Read(string propertyName, ref string value) {
            if(mReader.ReadByte() != 0) value = mReader.ReadString();
            else value = null;
            return true;
        }

        /// <summary>Reads data with the specified name to a CultureInfo variable.</summary>
        /// <param name="propertyName">The name of the data.</param>
        /// <param name="value">The variable to read the data into.</param>
        /// <returns>Returns true if the data was successfully read; otherwise, false.</returns>
        public bool Read(string propertyName, ref System.Globalization.CultureInfo value) {
            string name = null;
            Read(propertyName, ref name);
            if(name == null) value = null;
            else {
                string s = null;
                int n = 0;
                value = new System.Globalization.CultureInfo(name);
                Read(propertyName, ref s);
                value.NumberFormat.NumberGroupSeparator = s;
                Read(propertyName, ref n);
                value.NumberFormat.NumberNegativePattern = n;
                Read(propertyName, ref s);
                value.NumberFormat.CurrencySymbol = s;
                Read(propertyName, ref n);
                value.NumberFormat.CurrencyNegativePattern = n;
            }
            return true;
        }

        /// <summary>Reads data with the specified name to a Type variable.</summary>
        /// <param name="propertyName">The name of the data.</param>
        /// <param name="value">The variable to read the data into.</param>
        /// <returns>Returns true if the data was successfully read; otherwise, false.</returns>
        public bool Read(string propertyName, ref Type value) { value = ReadType(); return true; }
        /// <summary>Reads data with the specified name to a Color variable.</summary>
        /// <param name="propertyName">The name of the data.</param>
        /// <param name="value">The variable to read the data into.</param>
        /// <returns>Returns true if the data was successfully read; otherwise, false.</returns>
        public bool Read(string propertyName, ref Color value) { value = ReadColor(); return true; }

        /// <summary>Reads data with the specified name to a Font variable.</summary>
        /// <param name="propertyName">The name of the data.</param>
        /// <param name="value">The variable to read the data into.</param>
        /// <returns>Returns true if the data was successfully read; otherwise, false.</returns>
        public bool Read(string propertyName, ref Font value) {
            long id;
            bool refwas;
            object refv;
            float size;
            bool refb;
            FontStyle style;
            int n;
            string[] fs;

            refv = ReadReference(out refwas, out id);
            if(refwas) value = (Font) refv;
            else {
                n = 0;
                Read(propertyName, ref n);
                fs = new string[n];
                for(int i = 0; i < n; i++) {
                    Read(propertyName, ref fs[i]);
                }
                size = 0;
                Read(propertyName, ref size);
                style = (FontStyle) ReadEnum(propertyName, typeof(FontStyle), out refb);
                value = new Font(fs[0], size, style, GraphicsUnit.Point);
                mPersisted.Add(id, value);
            }
            return true;
        }

        /// <summary>Reads data with the specified name to an Image variable.</summary>
        /// <param name="propertyName">The name of the data.</param>
        /// <param name="value">The variable to read the data into.</param>
        /// <returns>Returns true if the data was successfully read; otherwise, false.</returns>
        public bool Read(string propertyName, ref Image value) {
            int n = mReader.ReadInt32();
            if(n == 0) value = null;
            else {
                byte[] bytes = new byte[n];
                mReader.Read(bytes, 0, n);
                MemoryStream ms = new MemoryStream(bytes);
                value = Image.FromStream(ms);
            }
            return true;
        }

        /// <summary>Reads data with the specified name to a DateTime variable.</summary>
        /// <param name="propertyName">The name of the data.</param>
        /// <param name="value">The variable to read the data into.</param>
        /// <returns>Returns true if the data was successfully read; otherwise, false.</returns>
        public bool Read(string propertyName, ref DateTime value) {
            DateTimeKind k = (DateTimeKind) mReader.ReadByte();
            long n = mReader.ReadInt64();
            value = new DateTime(n, k);
            return true;
        }

        /// <summary>Reads an enumeration value with the specified name.</summary>
        /// <param name="propertyName">The name of the data.</param>
        /// <param name="enumType">The type of the enumeration.</param>
        /// <param name="wasRead">Receives true if the data was read.</param>
        /// <returns>The value that was read, as an unsigned 64-bit number.</returns>
        public ulong ReadEnum(string propertyName, Type enumType, out bool wasRead) {
            wasRead = true;
            return mReader.ReadUInt64();
        }

        /// <summary>Reads an object with the specified name and type.</summary>
        /// <param name="propertyName">The name of the data.</param>
        /// <param name="reference">The existing object to read the data into, if any.</param>
        /// <param name="type">The type of the object.</param>
        /// <param name="wasRead">Receives true if the data was read.</param>
        /// <returns>The object that was read from the stream.</returns>
        public object ReadObject(string propertyName, object reference, Type type, out bool wasRead) {
            wasRead = true;
            OpenElement(propertyName);
            bool z;
            object o = ReadObject(propertyName, type, reference, out z);
            CloseElement();
            return o;
        }
        
        /// <summary>Reads an collection of objects with the specified name.</summary>
        /// <param name="propertyName">The name of the data.</param>
        /// <param name="collection">The collection to read the data into.</param>
        /// <param name="collectionType">The type of the collection.</param>
        /// <param name="itemType">The type of each item.</param>
        /// <param name="wasRead">Receives true if the data was read.</param>
        /// <returns>The collection that was read from the stream.</returns>
        public ICollection ReadCollection(string propertyName, ICollection collection, Type collectionType, Type itemType, out bool wasRead) {
            IListPersist p;
            bool z;

            wasRead = true;
            OpenElement(propertyName);
            collection = (ICollection) ReadObject(propertyName, collectionType, collection, out z);
            if(collection != null && !z) {
                if((p = (collection as IListPersist)) != null) ReadListPersist(p, itemType);
                else ReadCollectionList((IList) collection, itemType);
            }
            CloseElement();
            return collection;
        }

        /// <summary>Reads an array of objects with the specified name.</summary>
        /// <param name="propertyName">The name of the data.</param>
        /// <param name="array">The array to read the data into.</param>
        /// <param name="arrayType">The type of the array.</param>
        /// <param name="itemType">The type of each item.</param>
        /// <param name="wasRead">Receives true if the data was read.</param>
        /// <returns>The array that was read from the stream.</returns>
        public Array ReadArray(string propertyName, Array array, Type arrayType, Type itemType, out bool wasRead) {
            bool z;
            Array value = null;
            
            wasRead = true;
            OpenElement(propertyName);
            if(mReader.ReadBoolean()) {
                value = (Array) ReadObject(propertyName, arrayType, array, out z);
                long id = mLastId;
                if(!z) {
                    value = ReadArrayList(arrayType, itemType);
                    // The id was taken for the array before its items were read; a later
                    // reference to it must find the array itself.
                    if(id != 0) mPersisted[id] = value;
                }
            }
            CloseElement();
            return value;
        }

        /// <summary>Begins reading the stream.</summary>
        /// <param name="mainObject">The main object that is being read.</param>
        /// <param name="signature">The signature expected at the start of the stream.</param>
        /// <returns>True if the stream signature matched the reader's signature; otherwise, false.</returns>
        public bool Start(object mainObject, string signature) {
            char[] fs;
            int n;
            ushort wa;
            int i;

            n = signature.Length;
            fs = mReader.ReadChars(n);
            for(i = 0; i < n; i++) {
                if(fs[i] != signature[i]) {
                    return false;
                }
            }
            Start(mainObject);
            wa = mReader.ReadUInt16();
            mReader.ReadInt32();
            if((wa & 0x00ff) == 1) Style |= PersistableStyle.Java;
            MainAssemblyName = mReader.ReadString();
            mSignature = mReader.ReadString();
            return true;
        }

        /// <summary>Cleans up any resources being used.</summary>
        public void Dispose() { }

        /// <summary>Gets the binary reader that is associated with the reader.</summary>
        public BinaryReader Reader { get { return mReader; } }

        private object ReadObject(string name, Type refType, object refValue, out bool refWasRead) {
            IPersistable p;
            EventHandler h;
            long l;
            object o;

            o = ReadReference(out refWasRead, out l);
            mLastId = l;
            if(refWasRead) return o;
            if(refType == null) {
                refType = ReadType();
                if(refType == null) return null;
            }
            if(refValue == null || refValue.GetType() != refType) {
                h = null;
                if(refType.Assembly != MainAssembly) h = CreateObjectDelegate;
                refValue = SerializerBase.GetUninitializedObject(refType, h, MainAssembly);
            }
            if(l != 0) {
                mPersisted.Add(l, refValue);
            }
            p = refValue as IPersistable;
            if(p != null) p.Load(this);
            return refValue;
        }

        private object ReadReference(out bool whs, out long id) {
            object o;

            id = mReader.ReadInt64();
            if(id == 0) {
                whs = true;
                return null;
            }
            whs = mPersisted.TryGetValue(id, out o);
            return o;
        }

        private Type ReadType() {
            string a, ns, n, tn;
            Type t;
            long id, aid;
            object o;
            Assembly assembly;

            id = mReader.ReadInt64();
            if(id == 0) {
                return null;
            }
            if(mPersisted.TryGetValue(id, out o)) {
                return (Type) o;
            }
            aid = mReader.ReadInt64();
            if(mPersisted.TryGetValue(aid, out o)) {
                assembly = (Assembly) o;
            }
            else {
                a = mReader.ReadString();
                if(a.Length == 0 || a == MainAssemblyName) assembly = MainAssembly;
                else assembly = ResolveAssembly(a, true);
                mPersisted.Add(aid, assembly);
            }
            ns = mReader.ReadString();
            n = mReader.ReadString();
            if(assembly != MainAssembly) ns = SerializerBase.ResolveNamespace(ns);
            else ns = ns.Replace(mSignature, MainNamespace);
            tn = ns + "." + n;
            t = assembly.GetType(tn);
            if(t == null) {
                foreach(Type ty in assembly.GetTypes()) {
                    if(ty.FullName == tn) {
                        t = ty;
                        break;
                    }
                }
            }
            if(t == null) TraceManager.TraceEvent(TraceEventType.Error, "Serializing: Type is null {0}{1}", new object[] { ns, n });
            else mPersisted.Add(id, t);
            return t;
        }

        private void ReadCollectionList(IList list, Type itemType) {
            TypeCode tc;
            ITraceableCollection tl;
            bool bt;
            int i, k;
            object bs, br;

            bt = (Style & PersistableStyle.KeepOldValues) != 0;
            if(itemType == null) tc = TypeCode.Object;
            else tc = Type.GetTypeCode(itemType);
            tl = (list as ITraceableCollection);
            if(!bt) list.Clear();
            else if(tl != null) tl.AdjustToOperations();
            k = mReader.ReadInt32();
            for(i = 0; i < k; i++) {
                bs = null;
                if(bt) {
                    try {
                        if(i < list.Count) bs = list[i];
                    } catch { }
                }
                br = ReadObjectList(bs, itemType, tc);
                if(bt) {
                    if(br != bs) {
                        if(i >= list.Count) list.Add(br);
                        else list[i] = br;
                    }
                }
                else list.Add(br);
            }
            if(!bt && tl != null) tl.ClearOperations();
        }

        private void ReadListPersist(IListPersist list, Type itemType) {
            TypeCode tc;
            int[] ia;
            ITraceableCollection tl;
            int k;
            int i;
            object bs, e;
            bool bf, bw;
            object br;

            bf = (Style & PersistableStyle.KeepOldValues) != 0;
            if(itemType == null) tc = TypeCode.Object;
            else tc = Type.GetTypeCode(itemType);
            list.EnumeratedItemToIndex(null, out ia, out e);
            tl = (list as ITraceableCollection);
            if(!bf) list.Clear();
            else if(tl != null) tl.AdjustToOperations();
            if(ia == null) list = null;
            k = mReader.ReadInt32();
            for(i = 0; i < k; i++) {
                bs = null;
                bw = true;
                try {
                    ia = (int[]) ReadArrayList(typeof(int[]), typeof(int));
                    if(ia == null || ia.Length == 0) bw = false;
                    if(bf) bs = list.ItemFromIndex(ia);
                } catch { }
                if(bw) {
                    br = ReadObjectList(bs, itemType, tc);
                    if(list != null && (!bf || br != bs)) list.SetItem(ia, br);
                }
            }
            if(!bf && tl != null) tl.ClearOperations();
        }

        private Array ReadArrayList(Type arrayType, Type itemType) {
            int i, n;
            TypeCode tc;
            Array a = null;
            bool[] ib = null;
            int ibi = 0;
            char[] cc = null;
            int cci = 0;
            sbyte[] sb = null;
            int sbi = 0;
            byte[] bb = null;
            int bbi = 0;
            short[] sh = null;
            int shi = 0;
            ushort[] qh = null;
            int qhi = 0;
            int[] ii = null;
            int iii = 0;
            uint[] ui = null;
            int uii = 0;
            long[] lo = null;
            int loi = 0;
            ulong[] ul = null;
            int uli = 0;
            float[] ft = null;
            int fti = 0;
            double[] dd = null;
            int ddi = 0;
            decimal[] dc = null;
            int dci = 0;
            DateTime[] dt = null;
            int dti = 0;
            string[] ss = null;
            int ssi = 0;
            object o;

            n = mReader.ReadInt32();
            a = Array.CreateInstance(arrayType.GetElementType(), n);
            if(itemType == null) tc = TypeCode.Object;
            else tc = Type.GetTypeCode(itemType);
            switch(tc) {
            case TypeCode.Boolean:
                ib = new bool[n];
                ibi = 0;
                break;
            case TypeCode.Byte:
                bb = new byte[n];
                bbi = 0;
                break;
            case TypeCode.Char:
                cc = new char[n];
                cci = 0;
                break;
            case TypeCode.DateTime:
                dt = new DateTime[n];
                dti = 0;
                break;
            case TypeCode.Decimal:
                dc = new decimal[n];
                dci = 0;
                break;
            case TypeCode.Double:
                dd = new double[n];
                ddi = 0;
                break;
            case TypeCode.Int16:
                sh = new short[n];
                shi = 0;
                break;
            case TypeCode.Int32:
                ii = new int[n];
                iii = 0;
                break;
            case TypeCode.Int64:
                lo = new long[n];
                loi = 0;
                break;
            case TypeCode.SByte:
                sb = new sbyte[n];
                sbi = 0;
                break;
            case TypeCode.Single:
                ft = new float[n];
                fti = 0;
                break;
            case TypeCode.String:
                ss = new string[n];
                ssi = 0;
                break;
            case TypeCode.UInt16:
                qh = new ushort[n];
                qhi = 0;
                break;
            case TypeCode.UInt32:
                ui = new uint[n];
                uii = 0;
                break;
            case TypeCode.UInt64:
                ul = new ulong[n];
                uli = 0;
                break;
            }

            switch(tc) {
            case TypeCode.DBNull:
                break;
            case TypeCode.Boolean:
                for(i = 0; i < n; i++) {
                    ib[ibi++] = mReader.ReadBoolean();
                }
                a = ib;
                break;
            case TypeCode.Byte:
                for(i = 0; i < n; i++) {
                    bb[bbi++] = mReader.ReadByte();
                }
                a = bb;
                break;
            case TypeCode.Char:
                for(i = 0; i < n; i++) {
                    cc[cci++] = mReader.ReadChar();
                }
                a = cc;
                break;
            case TypeCode.DateTime:
                for(i = 0; i < n; i++) {
                    Read(null, ref dt[dti]);
                    dti++;
                }
                a = dt;
                break;
            case TypeCode.Decimal:
                for(i = 0; i < n; i++) {
                    dc[dci++] = mReader.ReadDecimal();
                }
                a = dc;
                break;
            case TypeCode.Double:
                for(i = 0; i < n; i++) {
                    dd[ddi++] = mReader.ReadDouble();
                }
                a = dd;
                break;
            case TypeCode.Int16:
                for(i = 0; i < n; i++) {
                    sh[shi++] = mReader.ReadInt16();
                }
                a = sh;
                break;
            case TypeCode.Int32:
                for(i = 0; i < n; i++) {
                    ii[iii++] = mReader.ReadInt32();
                }
                a = ii;
                break;
            case TypeCode.Int64:
                for(i = 0; i < n; i++) {
                    lo[loi++] = mReader.ReadInt64();
                }
                a = lo;
                break;
            case TypeCode.SByte:
                for(i = 0; i < n; i++) {
                    sb[sbi++] = mReader.ReadSByte();
                }
                a = sb;
                break;
            case TypeCode.Single:
                for(i = 0; i < n; i++) {
                    ft[fti++] = mReader.ReadSingle();
                }
                a = ft;
                break;
            case TypeCode.String:
                for(i = 0; i < n; i++) {
                    Read(null, ref ss[ssi++]);
                }
                a = ss;
                break;
            case TypeCode.UInt16:
                for(i = 0; i < n; i++) {
                    qh[qhi++] = mReader.ReadUInt16();
                }
                a = qh;
                break;
            case TypeCode.UInt32:
                for(i = 0; i < n; i++) {
                    ui[uii++] = mReader.ReadUInt32();
                }
                a = ui;
                break;
            case TypeCode.UInt64:
                for(i = 0; i < n; i++) {
                    ul[uli++] = mReader.ReadUInt64();
                }
                a = ul;
                break;
            default:
                for(i = 0; i < n; i++) {
                    o = ReadObjectList(null, itemType, tc);
                    a.SetValue(o, i);
                }
                break;
            }
            return a;
        }

        private object ReadObjectList(object v, Type itemType, TypeCode typeCode) {
            byte b;
            bool nt;
            bool wh;

            nt = itemType == null;
            if(nt) typeCode = (TypeCode) mReader.ReadByte();
            if(typeCode == TypeCode.Object) {
                b = mReader.ReadByte();
                switch(b) {
                case 1: itemType = typeof(Color); break;
                default: if(nt) itemType = ReadType(); break;
                }
            }
            return SerializationExtenders.Read(this, "item", v, itemType, typeCode, out wh);
        }

        private Color ReadColor() {
            byte a = 0, r = 0, g = 0, b = 0;
            short type;

            type = mReader.ReadInt16();

            switch(type) {
                case -1:
                    a = mReader.ReadByte();
                    r = mReader.ReadByte();
                    g = mReader.ReadByte();
                    b = mReader.ReadByte();
                    if(a == 0) return Color.Transparent;
                    break;
                case -2:
                    return Color.Empty;
                default:
                    return Color.FromKnownColor((KnownColor) type);
            }
            return Color.FromArgb(a, r, g, b);
        }
    }
}
