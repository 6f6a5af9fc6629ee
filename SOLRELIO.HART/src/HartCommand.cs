/*
 * Base class for HART commands. It turns a command definition from configuration into request and
 * reply parameter lists, packs the requests into a byte request, sends it through the data source
 * and decodes the reply. A subclass such as ReadCommand fills _Requests and _Responses with
 * GetTransactionCollection, GetRequestParameters and GetReplyParameters, then calls
 * ExecuteCommand. ExecuteCommand runs Pack, waits on the asynchronous query, maps the device
 * status and runs Unpack into the same _Responses objects. Initialize must succeed first because
 * it sets _CommandNumber, and that number decides between the one-byte and the extended layout in
 * both Pack and Unpack. _Context must be set before ExecuteCommand because it is copied into the
 * query.
 */
using System;
using System.Linq;
using System.Text;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Configuration;

namespace SOLRELIO.HART
{
    public abstract class HartCommand : Command
    {
        /// <summary>
        /// Limit handed to HiPerfTimer.Start in ExecuteCommand; once the timer expires, the command
        /// gives up waiting and reports a timeout.
        /// </summary>
        private const int _TransactionTimeOut = 720000;
        protected ConfigurationElement _CommandStatus = null;

        /// <summary>
        /// Supplies the command number, access mode, status table and transaction children;
        /// Initialize and GetTransactionCollection log and stop when it is null.
        /// </summary>
        protected HartCommandDefinition _CommandDefinition;
        protected ushort _CommandNumber;

        public ushort CommandNumber
        {
            get { return _CommandNumber; }
            set { _CommandNumber = value; }
        }
        /// <summary>
        /// Entry points each concrete command implements; a command that cannot write, such as
        /// ReadCommand, simply returns Bad from Write.
        /// </summary>
        public abstract StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo);
        public abstract StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo);

        protected HartConfiguration _Configuration = null;
        protected IDataSource _DataSource = null;
        /// <summary>
        /// Operation context of the current call; a subclass stores it here before ExecuteCommand,
        /// which copies it into the channel query.
        /// </summary>
        protected OperationContext _Context = null;

        /// <summary>
        /// Starts with empty request and response collections, so Pack and Unpack have something to
        /// iterate before any transaction is loaded.
        /// </summary>
        public HartCommand(IDataSource dataSource, HartCommandDefinition commandDefinition, HartConfiguration config, ILogger logger) : 
            base(logger)
        {
            _Requests = new RequestParameterCollection();
            _Responses = new ResponseParameterCollection();
            _Configuration = config;
            _DataSource = dataSource;
            _CommandDefinition = commandDefinition;
        }

        public override bool Initialize()
        {
            bool isInitialized = false;
            if (_CommandDefinition == null)
            {
                _Log.Error(@"HartCommand::Initialize:Command Definition is null, " +
                    "failed to initialize");
                return isInitialized;
            }

            // The configured number is converted through its string form and must fit a ushort:
            // "300" parses, while "-1", "70000" or non-numeric text fail and make Initialize
            // return false.
            isInitialized = ushort.TryParse(_CommandDefinition.Number.ToString(), out _CommandNumber);
            if (!isInitialized)
            {
                _Log.Error(@"HartCommand::Initialize:Unable to parse the command number, returning false");
            }
            return isInitialized;
        }

        /// <summary>
        /// Builds new HartParameter objects from the Reply child of a transaction, copying every
        /// layout and processing property. A missing transaction or Reply gives an empty
        /// collection, but a child that is not a HartParamDefinition gives null, so callers face
        /// two different failure results.
        /// </summary>
        protected ResponseParameterCollection GetReplyParameters(ConfigurationElement transaction)
        {
            ResponseParameterCollection responseCollection = new ResponseParameterCollection();
            if (transaction == null)
            {
                _Log.Error("HartCommand::GetReplyParameters:Failed to get reply parameters , Transaction Element is Null");
                return responseCollection;
            }
            IConfigurationElement reply = transaction.GetElement(@"Reply");
            if (reply == null)
            {
                _Log.Error(
                    string.Format(@"HartCommand::GetRequestParameters:Failed to get Reply parameters, reply tag is not part of transaction {0}.",
                                                transaction.Name));
                return responseCollection;
            }

            ConfigurationElement replyElement = reply as ConfigurationElement;
            if (replyElement == null)
            {
                _Log.Error(
                string.Format(
                    @"HartCommand::GetReplyParameters: Failed to get Reply parameters for transaction {0}, Reply tag is Null",
                    transaction.Name));
                return responseCollection;
            }
            foreach (ConfigurationElement parameter in replyElement.Children)
            {
                // Null children are skipped rather than treated as errors.
                if (parameter == null)
                    continue;
                HartParamDefinition paramls = parameter as HartParamDefinition;
                if (paramls == null)
                {
                    _Log.Error(string.Format("HartCommand::GetReplyParameters:Parameter definition {0} is not hart parameter definition.", parameter.Name));
                    // One wrong definition discards everything collected so far, and the method
                    // returns null instead of a partial list.
                    responseCollection.Clear();
                    responseCollection = null;
                    break;
                }

                HartParameter param = new HartParameter(paramls.Name,
                                                paramls.DataType,
                                                paramls.Length,_Log)
                {
                    Index = paramls.Index,
                    Bitmask = paramls.Bitmask,
                    ShiftLeft = paramls.ShiftLeft,
                    ShiftRight = paramls.ShiftRight,
                    Value = paramls.Value,
                    Group = paramls.Group,
                    Position = paramls.Position,
                    IsConstantParam = paramls.IsConstantParam,
                    BitPosition = paramls.BitPosition,
                    ProcessItemName = paramls.ProcessItemName
                };

                responseCollection.Add(param);
            }
            return responseCollection;
        }

        /// <summary>
        /// Same construction as GetReplyParameters for the Request child. A missing Request is
        /// logged only at debug level, since GetTransactionCollection also keeps transactions that
        /// carry only a Reply.
        /// </summary>
        protected RequestParameterCollection GetRequestParameters(ConfigurationElement transaction)
        {
            RequestParameterCollection requestCollection = new RequestParameterCollection();
            if (transaction == null)
            {
                _Log.Error("HartCommand::GetRequestParameters: Failed to get request parameters , Transaction is Null");
                return requestCollection;

            }
            IConfigurationElement request = transaction.GetElement(@"Request");
            if (request == null)
            {
                _Log.Debug("HartCommand::GetRequestParameters:Failed to get request parameters, request tag is not part of transaction.");
                return requestCollection;
            }

            // The element is fetched a second time to get its concrete ConfigurationElement form.
            ConfigurationElement requestElement = transaction.GetElement(@"Request") as ConfigurationElement;
            if (requestElement == null)
            {
                _Log.Debug(
                    string.Format(
                        @"HartCommand::GetRequestParameters: Failed to get Request parameters for transaction {0} , Request tag is Null",
                        transaction.Name));
                return requestCollection;
            }

            foreach (ConfigurationElement parameter in requestElement.Children)
            {
                if (parameter == null)
                    continue;
                HartParamDefinition paramls = parameter as HartParamDefinition;
                if (paramls == null)
                {
                    _Log.Error(string.Format("HartCommand::GetRequestParameters:Parameter definition {0} is not hart parameter definition.", parameter.Name));
                    requestCollection.Clear();
                    // As in GetReplyParameters, a non-HART definition turns the whole result into
                    // null.
                    requestCollection = null;
                    break;
                }

                HartParameter param = new HartParameter(paramls.Name,
                                                paramls.DataType,
                                                paramls.Length,_Log)
                {
                    Index = paramls.Index,
                    Bitmask = paramls.Bitmask,
                    ShiftLeft = paramls.ShiftLeft,
                    ShiftRight = paramls.ShiftRight,
                    Value = paramls.Value,
                    Group = paramls.Group,
                    Position = paramls.Position,
                    IsConstantParam = paramls.IsConstantParam,
                    BitPosition = paramls.BitPosition,
                    ProcessItemName = paramls.ProcessItemName
                };

                requestCollection.Add(param);
            }
            return requestCollection;
        }
        /// <summary>
        /// Collects the direct children of the command definition that can act as transactions, in
        /// definition order.
        /// </summary>
        protected  ConfigurationElementCollection GetTransactionCollection()
        {
            ConfigurationElementCollection transactionCollection = new ConfigurationElementCollection();
            if (_CommandDefinition == null)
            {
                _Log.Error("HartCommand :: GetTransactionCollection : Failed to get transaction collection. Hart Command tag is Null");
                return transactionCollection;
            }

            foreach (IConfigurationElement transactionElement in _CommandDefinition.Children)
            {
                if (transactionElement == null)
                    continue;
                ConfigurationElement transaction = transactionElement as ConfigurationElement;

                if (transaction == null)
                {
                    _Log.Error(string.Format("HartCommand::GetTransactionCollection: Failed to typecast transaction element {0} to configuration element definition , transactionElement defintion is Null",
                        transactionElement.Name));
                    continue;
                }
                // Children with neither a Reply nor a Request section are dropped without logging,
                // so only real transactions reach the callers.
                if (!transaction.ContainsElement("Reply") && !transaction.ContainsElement("Request"))
                    continue;
                transactionCollection.Add(transaction);
            }
            return transactionCollection;
        }

        /// <summary>
        /// Runs one round trip: pack _Requests, send, wait, turn the device status into a
        /// StatusCode and unpack the reply into _Responses.
        /// </summary>
        protected StatusCode ExecuteCommand()
        {
            StatusCode status = StatusCode.Bad;
            // Pack returns null on any packing failure, and nothing is sent in that case.
            byte[] dataToWrite = Pack();
            if (dataToWrite == null)
            {
                status.Message = "Failed to pack the request";
                return status;
            }
            // IsWriteRequest is false only when Access equals "read" in any letter case; every
            // other value, such as "write", marks the query as a write.
            ChannelQuery query = new ChannelQuery
            {
                Context = _Context,
                Data = dataToWrite,
                IsWriteRequest = _CommandDefinition.Access.ToLower().Equals("read") ? false : true
            };

            HiPerfTimer timer = new HiPerfTimer();
            timer.Start(_TransactionTimeOut);
            DateTime startTime = DateTime.Now;
            // The data source answers asynchronously; the loop below polls IsCompleted every 10 ms
            // until the query finishes or the timer started above expires.
            AsyncQueryResult asyncResult = _DataSource.ExecuteCommand(query) as AsyncQueryResult;
            while (!asyncResult.IsCompleted && !timer.IsExpired)
            {
                System.Threading.Thread.Sleep(10);
            }
            if (timer.IsExpired)
            {
                status.Message = "Timeout error occured";
                // The pending result is marked completed before the timeout status is returned.
                asyncResult.IsCompleted = true;
                return status;
            }
            DateTime endTime = DateTime.Now;
            double timeTaken = (endTime - startTime).TotalSeconds;
            _Log.Debug(string.Format("HartCommand:ExecuteCommand:TimeTaken for executing Command {0} is {1} seconds", _CommandNumber, timeTaken));
            
            if (asyncResult.Response == null || asyncResult.Response.StatusCode == null)
            {
                status.Message = "No Response from the device";
                status = StatusCode.Bad;
                return status;
            }
            
            ErrorDefinition errorDefinition = null;
            // A reply code listed in the definition's CommandStatus table takes that entry's
            // status. Any classification other than "Error" is forced to the Good code, so a table
            // entry classified "Warning" still counts as success while keeping that entry's
            // details.
            if (_CommandDefinition != null && _CommandDefinition.CommandStatus != null 
                && _CommandDefinition.CommandStatus.TryGetValue(asyncResult.Response.StatusCode.Code,out errorDefinition))
            {
                status = new StatusCode(errorDefinition);
                if (status.Classification != "Error")
                {
                    status.Code = StatusCode.Good.Code;
                }
            }
            else if (asyncResult.Response.StatusCode.SpecErrorCode != 0)
            {
                // With no table match, a nonzero spec error code keeps the Bad status, tagged
                // "Error" and carrying that code.
                status.SpecErrorCode = asyncResult.Response.StatusCode.SpecErrorCode;
                status.Classification = "Error";
            }
            else
            {
                // Otherwise the raw reply code is kept as the spec code, and the status becomes
                // Good only if the reply status is good.
                status.SpecErrorCode = asyncResult.Response.StatusCode.Code;
                if (StatusCode.IsGood(asyncResult.Response.StatusCode))
                    status.Code = StatusCode.Good.Code;
            }

            if (asyncResult.Response == null || asyncResult.Response.Data == null)
                return status;

            // The reply is unpacked even when the status above is an error; an unpack failure
            // forces the Bad code but keeps the other status fields.
            if (!Unpack(asyncResult.Response.Data))
            {
                status.Message = "Failed to Unpack the data";
                status.Code = StatusCode.Bad.Code;
            }
            return status;
        }

        /// <summary>
        /// Copies each response parameter's bytes out of the reply by Position and Length, and lets
        /// that parameter decode them. It returns false for a null buffer or collection, for a
        /// parameter that reaches past the buffer end, or for an exception from a parameter.
        /// Parameters decoded before the failure keep their new values.
        /// </summary>
        protected virtual bool Unpack(byte[] dataBuffer)
        {
            if (_Responses == null || dataBuffer == null)
            {
                _Log.Error("HartCommand :: Unpack : Unable to unpack the data buffer. Response is Null.");
                return false;
            }

            byte[] unpackBuffer = null;
            // For extended commands (number above 255), the first two bytes are removed, so
            // positions count from the first data byte in both layouts. Example: a 12-byte reply
            // to command 300 leaves 10 bytes to decode.
            if (_CommandNumber > 255 && dataBuffer.Length >= 2)
            {
                unpackBuffer = new byte[dataBuffer.Length - 2];
                Array.Copy(dataBuffer, 2, unpackBuffer, 0, unpackBuffer.Length);
            }
            else
            {
                unpackBuffer = dataBuffer;
            }
            foreach (IParameter parameter in _Responses)
            {
                if (parameter == null)
                    continue;
                byte[] data = new byte[parameter.Length];
                // With a 10-byte buffer, a parameter at Position 8 with Length 4 needs 12 bytes,
                // so the whole unpack fails.
                if (unpackBuffer.Length < parameter.Length + parameter.Position)
                {
                    return false;
                }
                try
                {
                    Array.Copy(unpackBuffer, parameter.Position, data, 0, parameter.Length);
                    parameter.Unpack(data);
                }
                catch (Exception e)
                {
                    _Log.Exception(string.Format("HartCommand::Unpack:Exception thrown while unpacking the response data for the parameter {0} of command number {1}" ,parameter.Name,_CommandNumber), e);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the request bytes: a header holding the command number, then each request
        /// parameter's packed bytes in collection order. Parameters that repeat the previous
        /// Position are sub-values merged into that earlier slot rather than given their own bytes.
        /// </summary>
        protected virtual byte[] Pack()
        {
            byte[] dataBuffer = null;
            if (_Requests == null)
            {
                _Log.Error("HartCommand :: Pack : Failed to pack data. Hart Request is Null");
                return dataBuffer;
            }

            // The first pass sizes the payload. A parameter sharing the Position of the one just
            // before it adds no length. Example: lengths 1, 1 and 4 at positions 0, 0 and 1 give a
            // payload of 5.
            int dataLength = 0;
            int previousPosition = -1;
            foreach (IParameter parameter in _Requests)
            {
                if (parameter.Position == previousPosition)
                    continue;

                dataLength += parameter.Length;
                previousPosition = parameter.Position;
            }

            int position = 1;
            // Commands above 255 use a three-byte header: 0x1F, then the command number in two
            // bytes. The BitConverter bytes are reversed, so on a little-endian host the high byte
            // comes first; for example, 300 becomes 0x1F 0x01 0x2C. Smaller numbers use a one-byte
            // header holding the number itself.
            if(_CommandNumber >255)
            {
                dataBuffer = new byte[dataLength + 3];
                dataBuffer[0] = 0x1F;
                byte[] cNum = BitConverter.GetBytes(_CommandNumber);
                Array.Reverse(cNum);
                Array.Copy(cNum, 0, dataBuffer, 1, 2);
                position = 3;
            }
            else
            {
                dataBuffer = new byte[dataLength + 1];
                dataBuffer[0] = (byte)_CommandNumber;
            }
            previousPosition = -1;
            int byteCount = 0;
            int flipCount = 0;
            int datalength = 0;
            int[] data = new int[flipCount];
            foreach(IParameter param in _Requests)
            {
                
                if (param == null)
                    continue;
                try
                {
                    // A parameter at a new Position owns a slot: its own packed bytes are copied
                    // in. flipCount records how many request parameters name it as their
                    // ProcessItemName, which is how many sub-values will later be merged into that
                    // slot.
                    if (param.Position != previousPosition)
                    {
                        byte[] paramData = param.Pack();
                        Array.Copy(paramData, 0, dataBuffer, position, param.Length);
                        position = position + param.Length;
                        previousPosition = param.Position;
                        flipCount = _Requests.FindAll(x => x.ProcessItemName.Equals(param.Name)).Count;
                        data = new int[flipCount];
                        // datalength remembers the end of this slot; subtracting the owner's
                        // Length later gives the slot's start.
                        datalength = position;
                        continue;
                    }
                    // Byte sub-values are ORed together. When the last of the flipCount sub-values
                    // arrives, the combined byte goes into the last byte of the owner's slot, and
                    // the slot's earlier bytes become zero. Example: an owner of Length 1 at
                    // buffer index 1 with sub-values 0x01 and 0x04 ends up holding 0x05 at index
                    // 1.
                    if(param.DataType == "Byte")
                    {
                        byte value = PackProcessItemValues(param);
                        data[byteCount] = value;
                        byteCount++;
                        if(flipCount != byteCount)
                        {
                            continue;
                        }
                        byte outputData = 0;
                        foreach (int v in data)
                        {
                            outputData = (byte)(outputData | v);
                        }
                        IParameter parameterToWrite = _Requests.Where(P => P.Name.Equals(param.ProcessItemName)).FirstOrDefault();
                        if(parameterToWrite != null)
                        {
                            datalength = datalength - parameterToWrite.Length;
                            byte[] writeArray = new byte[parameterToWrite.Length];
                            writeArray[parameterToWrite.Length-1] = outputData;
                            Array.Copy(writeArray, 0, dataBuffer, datalength, parameterToWrite.Length);
                        }
                        byteCount = 0;
                    }
                    else if(param.DataType == "Bit")
                    {
                        // Bit sub-values are not combined here. Each PackProcessItemValues call
                        // writes its result back into the owner's Value. After the last one, the
                        // owner's Value, parsed as a byte (0 if it does not parse), is placed in
                        // the last byte of the slot.
                        byte value = PackProcessItemValues(param);
                        byteCount++;
                        if (flipCount != byteCount)
                        {
                            continue;
                        }
                        byte outputData = 0;
                        IParameter parameterToWrite = _Requests.Where(P => P.Name.Equals(param.ProcessItemName)).FirstOrDefault();
                        if (parameterToWrite != null)
                        {
                            datalength = datalength - parameterToWrite.Length;
                            byte.TryParse(parameterToWrite.Value.ToString(), out outputData);
                            byte[] writeArray = new byte[parameterToWrite.Length];
                            writeArray[parameterToWrite.Length - 1] = outputData;
                            Array.Copy(writeArray, 0, dataBuffer, datalength, parameterToWrite.Length);
                        }
                        byteCount = 0;
                    }
                }
                catch (Exception e)
                {
                    // Any exception from a parameter stops packing and returns null, which
                    // ExecuteCommand reports as a pack failure.
                    _Log.Exception(string.Format("HartCommand::Pack:Failed to pack the parameter {0}", param.Name), e);
                    return null;
                }
            }
            return dataBuffer;

        }

        /// <summary>
        /// The owner is the first request parameter whose Name equals this parameter's
        /// ProcessItemName. The owner's current Value becomes this parameter's ProcessItemValue
        /// before this parameter packs. Whatever ProcessItemValue holds afterwards is copied back
        /// to the owner, so each later sub-value sees the value built up by earlier ones. The
        /// return is that value as a byte, or 0 when it is null or not a byte such as "300".
        /// </summary>
        private byte PackProcessItemValues(IParameter param)
        {
            byte value = 0;
            if (param == null)
                return value;
            IParameter processingParameter = _Requests.Where(P => P.Name.Equals(param.ProcessItemName)).FirstOrDefault();
            if(processingParameter != null)
            {
                if(processingParameter.Value != null)
                {
                    param.ProcessItemValue = processingParameter.Value;
                }
            }
            param.Pack();
            if(param.ProcessItemValue == null)
            {
                _Log.Debug(string.Format("HartCommand::Write:Unable to pack the data, processItemvalue is null for the parameter {0}", param.Name));
                return value;
                
            }
            bool isTryparseSuccess = byte.TryParse(param.ProcessItemValue.ToString(), out value);
            if(!isTryparseSuccess)
            {
                _Log.Debug(string.Format("HartCommand::Write:Failed to parse the processItemvalue for the parameter {0}", param.Name));
            }
            if (processingParameter != null)
                processingParameter.Value = param.ProcessItemValue;
            return value;
        }

        /// <summary>
        /// Returns the parameter's Value combined with its ScalingFactor as a double. It returns
        /// null when the parameter is null, when either field is empty, when either number fails to
        /// parse, or when the Operation is unknown.
        /// </summary>
        protected object CalculateScalingFactor(IParameter parameter)
        {
            object values = null;
            if (parameter == null)
                return values;

            if (!string.IsNullOrEmpty(parameter.ScalingFactor) && !string.IsNullOrEmpty(parameter.Operation))
            {
                double actualValue = 0;
                bool isParsed = double.TryParse(parameter.Value.ToString(), out actualValue);
                if(!isParsed)
                {
                    _Log.Error(string.Format("HartCommand::CalculateScalingFactor:Failed to convert the parameter value for the parameter {0}", parameter.Name ));
                    return values;
                }
                double scalingFactor = 0;
                isParsed = double.TryParse(parameter.ScalingFactor, out scalingFactor);
                if(!isParsed)
                {
                    _Log.Error(string.Format("HartCommand::CalculateScalingFactor:Failed to convert the scalingFactor for the parameter {0}", parameter.Name));
                    return values;
                }
                string operation = parameter.Operation;
                // The factor is the left operand. With factor 10 and value 2: Addition gives 12,
                // Subtraction gives 8, Multiplication gives 20 and Division gives 5.
                switch(operation)
                {
                    case "Addition":
                        values = scalingFactor + actualValue;
                        break;
                    case "Subtraction":
                        values = scalingFactor - actualValue;
                        break;
                    case "Multiplication":
                        values = scalingFactor * actualValue;
                        break;
                    case "Division":
                        values = scalingFactor / actualValue;
                        break;
                }
            }
            return values;

        }

        /// <summary>
        /// Checks only ScalingFactor, not Operation, so it can return true for a parameter that
        /// CalculateScalingFactor turns into null.
        /// </summary>
        protected bool IsParameterHasScalingFactor(IParameter parameter)
        {
            bool isHavingScalingFactor = false;
            if (parameter != null && !string.IsNullOrEmpty(parameter.ScalingFactor))
            {   
                isHavingScalingFactor = true;
            }
            return isHavingScalingFactor;
        }
    }
}
