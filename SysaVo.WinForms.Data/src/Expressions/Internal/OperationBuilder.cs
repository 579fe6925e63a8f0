namespace SysaVo.WinForms.Data.Expressions.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    /// <summary>
    /// Helper class that builds operations
    /// </summary>
    public sealed class OperationBuilder
    {
        /// <summary>
        /// Registry of operation types, keyed first by input type and then by operation key.
        /// </summary>
        private static Dictionary<Type, Dictionary<string, Type>> m_builders;
        /// <summary>
        /// Operation keys grouped by output type, filled alongside m_builders.
        /// </summary>
        private static Dictionary<Type, List<string>> m_outputTypeOperations;

        /// <summary>
        /// Filled on first access by scanning this assembly for operation classes.
        /// </summary>
        static public Dictionary<Type, Dictionary<string, Type>> Types
        {
            get
            {
                if (m_builders != null)
                    return m_builders;

                m_builders = new Dictionary<Type, Dictionary<string, Type>>();
                RegisterBuilders();
                return m_builders;
            }
        }

        static public Dictionary<Type, List<string>> OutputTypeOperations
        {
            get
            {
                if (m_outputTypeOperations != null)
                    return m_outputTypeOperations;

                m_outputTypeOperations = new Dictionary<Type, List<string>>();
                RegisterBuilders();
                return m_outputTypeOperations;
            }
        }

        /// <summary>
        /// Builds an operation.
        /// </summary>
        /// <param name="operationKey">The key of the operation we wish to instatiate.</param>
        /// <param name="inputType">The type of the input to the operation.</param>
        /// <returns>A newly created operation of the specified input type.</returns>
        public static IOperand BuildOperation(string operationKey, Type inputType)
        {
            IOperand operand;

            // Throws when no operation is registered for the key and input type, or when
            // constructing it failed.
            if (TryBuildOperation(operationKey, inputType, out operand) == false)
            {
                throw new Exception($"OperationBuilder for type {inputType} and key {operationKey} was not found");
            }

            return operand;
        }

        /// <summary>
        /// Registers the builder with the specified key, input and output types
        /// </summary>
        /// <param name="operationKey">key of the operation we wish to register</param>
        /// <param name="inputType">input type of the operation</param>
        /// <param name="outputType">output type of the operation</param>
        /// <param name="operationType">operation type we wish to register</param>
        /// <returns>True if the operation was registered; otherwise, returns false.</returns>
        public static bool RegisterBuilder(string operationKey, Type inputType, Type outputType, Type operationType)
        {
            var builders = Types;
            var retVal = false;

            Dictionary<string, Type> operations;

            // An input type seen for the first time gets an empty operation table.
            if (builders.TryGetValue(inputType, out operations) == false)
            {
                operations = new Dictionary<string, Type>();
                builders.Add(inputType, operations);
            }

            // The first type registered for a key and input type wins. A duplicate leaves that
            // type in place and returns false.
            if (operations.ContainsKey(operationKey) == false)
            {
                operations.Add(operationKey, operationType);
                retVal = true;
            }

            List<string> outputTypeList;

            if (OutputTypeOperations.TryGetValue(outputType, out outputTypeList) == false)
            {
                outputTypeList = new List<string>();
                OutputTypeOperations.Add(outputType, outputTypeList);
            }
            // The key is added to the output-type list even when the registration above was
            // rejected, but never more than once.
            if (outputTypeList.Contains(operationKey) == false)
                outputTypeList.Add(operationKey);

            return retVal;
        }

        /// <summary>
        /// Tries to instantiate the operation identified by the specified
        /// key and input type.
        /// </summary>
        /// <param name="operationKey">The key of the builder.</param>
        /// <param name="inputType">The input type of the builder.</param>
        /// <param name="result">When this method returns, contains specified <see cref="IOperand"/>,
        /// if found; otherwise, null.</param>
        /// <returns>True if the operation was found; Otherwise, returns false.</returns>
        public static bool TryBuildOperation(string operationKey, Type inputType, out IOperand result)
        {
            Type operationType = GetOperationType(operationKey, inputType);

            if (operationType == null)
            {
                result = null;
                return false;
            }

            // Requires a public parameterless constructor. Any exception thrown during
            // construction is swallowed and reported as false.
            try
            {
                result = (IOperand)Activator.CreateInstance(operationType);
            }
            catch
            {
                result = null;
            }

            return result != null;
        }

        /// <summary>
        /// Determines whether an operation is registered.
        /// </summary>
        /// <param name="operationKey">key of the operation</param>
        /// <param name="inputType">input type of the operation</param>
        /// <returns>True if the operation is registered with the specified key and input type,
        /// otherwise returns false</returns>
        public static bool IsOperationRegistered(string operationKey, Type inputType)
        {
            return GetOperationType(operationKey, inputType) != null;
        }

        static Type GetOperationType(string operationKey, Type inputType)
        {
            Type result = null;
            Dictionary<string, Type> operations;

            // Result stays null when either the input type or the key is unknown.
            if (Types.TryGetValue(inputType, out operations) != false)
            {
                operations.TryGetValue(operationKey, out result);
            }

            return result;
        }

        /// <summary>
        /// Replaces an existing operation and registers a new one based on operationKey and inputType
        /// </summary>
        /// <param name="operationKey">The key of the builder.</param>
        /// <param name="inputType">The input type of the builder.</param>
        /// <param name="newType">The new type we wish to register against the specified key and input type.</param>
        /// <returns>True if an existing operation was replaced; otherwise, returns false.</returns>
        public static bool ReplaceBuilder(string operationKey, Type inputType, Type newType)
        {
            // Unlike RegisterBuilder, this always leaves newType registered. The return value only
            // tells whether a type was registered there before.
            bool retVal = false;
            var builders = Types;

            Dictionary<string, Type> operations;

            retVal = builders.TryGetValue(inputType, out operations);

            if (retVal == false)
            {
                operations = new Dictionary<string, Type>();
                builders.Add(inputType, operations);
            }

            retVal = operations.ContainsKey(operationKey);

            if (retVal)
            {
                operations.Remove(operationKey);
            }

            operations.Add(operationKey, newType);

            return retVal;
        }

        private static void RegisterBuilders()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var types = assembly.GetTypes();

            for (int i = 0; i < types.Length; i++)
            {
                // Abstract and open generic types cannot be instantiated here, so only concrete
                // operation classes are created.
                if (types[i].IsAbstract == false
                    && types[i].IsGenericType == false
                    && types[i].IsSubclassOf(typeof(OperationBase)))
                {
                    // Each instance exists only to register itself, so every concrete
                    // OperationBase subclass needs a public parameterless constructor.
                    var operation = (OperationBase)assembly.CreateInstance(types[i].FullName);
                    operation.RegisterBuilderInternal();
                }
            }
        }
    }
}
