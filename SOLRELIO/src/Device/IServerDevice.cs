using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Network;
using System;
using System.ComponentModel;

namespace SOLRELIO.Device
{
    /// <summary>
    /// This interface declares the methods of a server device.
    /// </summary>
    public interface IServerDevice : IDeviceBase, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// This method is implemented to get DataSource instance,which 
        /// represents the type of connection being opened.
        /// </summary>
        IDataSource DataSource
        {
            get;
        }
        
        /// <summary>
        /// Closes the connection with the device .
        /// </summary>
        void Disconnect();

        /// <summary>
        /// This method is implemented to perform reading operation.It reads collection of item from the 
        /// device, where ItemCollection contain collection of item to be read.
        /// </summary>
        /// <param name="itemsToRead"></param>
        /// <param name="values"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values,out DiagnosticInfoCollection diagnosticInfo);

        /// <summary>
        /// This method is implemented to perform reading operation on the Device.It reads  single item from the 
        /// device.
        /// </summary>
        /// <param name="itemToRead"></param>
        /// <param name="resultValue"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult resultValue, out DiagnosticInfo diagnosticInfo);

        /// <summary>
        /// This method is implemented to perform write operation on the device .It writes collection of item to the
        /// device,where ItemValueCollection contain collection of item to be written to the device
        /// </summary>
        /// <param name="itemsToWrite"></param>
        /// <param name="results"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out  ItemResultCollection results, out  DiagnosticInfoCollection diagnosticInfo);

        /// <summary>
        /// This method is implemented to perform write operaion  on the device .It writes single item  to the
        /// device.
        /// </summary>
        /// <param name="itemToWrite"></param>
        /// <param name="result"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        StatusCode Write(OperationContext context, ItemValue itemToWrite, out  ItemResult result, out  DiagnosticInfo diagnosticInfo);

             
        
    }
}
