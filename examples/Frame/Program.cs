/*
 * Plays the FDT frame application, and no more: creates the DTM of a series by its ProgId, gives it
 * the frame container and a HART channel wired to the simulated transmitter, runs the steps named
 * on the command line in order and prints what the DTM returns.
 *
 *   Frame.exe [--series 4000|2000] [--device FILE] [--data FILE] [--type DTMNAME] STEP...
 *   steps: info | identify [HART|NoHart] | connect | read NAME... | write NAME=VALUE... | upload |
 *          download | compare | print [REPORT] | functions | open FUNCTION | audit NAME=VALUE... |
 *          other NAME=VALUE... (another master writes to the transmitter) | disconnect
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using DPI.DTM;
using HartTransmitter;
using Jigfdt.Fdt100;
using SOLRELIO;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.DeviceRegister;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace Frame
{
    public static class Program
    {
        private static readonly string[] _Steps = { "info", "identify", "connect", "read", "write", "upload", "download", "compare", "print", "functions", "open", "audit", "other", "disconnect" };

        public static int Main(string[] args)
        {
            string appDir = AppDomain.CurrentDomain.BaseDirectory;
            string series = "4000", deviceFile = null, dataFile = null, dtmName = string.Empty;
            List<string> steps = new List<string>();
            for (int index = 0; index < args.Length; index++)
            {
                switch (args[index])
                {
                    case "--series": series = args[++index]; break;
                    case "--device": deviceFile = args[++index]; break;
                    case "--data": dataFile = args[++index]; break;
                    case "--type": dtmName = args[++index]; break;
                    default: steps.Add(args[index]); break;
                }
            }

            FrameContainer container = new FrameContainer();
            GenericDeviceDTM2 dtm = Start(series, deviceFile, dataFile, dtmName, container);

            bool online = false;
            int result = 0;
            for (int index = 0; index < steps.Count; index++)
            {
                string step = steps[index];
                List<string> operands = new List<string>();
                while (index + 1 < steps.Count && !_Steps.Contains(steps[index + 1]))
                    operands.Add(steps[++index]);
                Console.WriteLine("> {0} {1}", step, string.Join(" ", operands));
                switch (step)
                {
                    case "info":
                        Console.WriteLine(dtm.GetInformation());
                        break;
                    case "identify":
                        Protocols protocol = operands.Count > 0 && operands[0] == "NoHart" ? Protocols.NoHart : Protocols.HART;
                        Console.WriteLine(((IDtmInformation2)dtm).GetDeviceIdentificationInformation(string.Empty, EnumUtility.GetEnumDescription(protocol)));
                        break;
                    case "connect":
                        online = dtm.GoOnline("connect");
                        Console.WriteLine("online: {0}", online);
                        result |= online ? 0 : 1;
                        break;
                    case "disconnect":
                        Console.WriteLine("offline: {0}", dtm.GoOffline("disconnect"));
                        online = false;
                        break;
                    case "read":
                        ItemValueResultCollection values;
                        result |= Read(dtm, online, operands, out values);
                        break;
                    case "write":
                        result |= Write(dtm, online, operands);
                        break;
                    case "upload":
                    case "download":
                        bool started = step == "upload" ? dtm.UploadRequest(step) : dtm.DownloadRequest(step);
                        Console.WriteLine("{0} started: {1}", step, started);
                        if (started && !container.Finished.WaitOne(120000))
                            Console.WriteLine("{0}: no finished event", step);
                        result |= started ? 0 : 1;
                        break;
                    case "compare":
                        Console.WriteLine(dtm.Compare());
                        break;
                    case "print":
                        Console.WriteLine(dtm.GetDocumentation(operands.Count > 0 ? operands[0] : "DeviceReport"));
                        break;
                    case "audit":
                        result |= Audit(dtm, online, operands);
                        break;
                    case "other":
                        foreach (string assignment in operands)
                            container.Transmitter.Write(assignment.Substring(0, assignment.IndexOf('=')), assignment.Substring(assignment.IndexOf('=') + 1));
                        break;
                    case "functions":
                        Console.WriteLine(dtm.GetFunctions());
                        break;
                    case "open":
                        string function = operands.Count > 0 ? operands[0] : "OfflineParameterize";
                        string progId = dtm.GetActiveXProgId(function);
                        Type control = FindProgId(appDir, progId);
                        Console.WriteLine("control: {0} ({1})", progId, control == null ? "not found" : control.FullName);
                        Console.WriteLine("DtmName: {0}", dtm.GetDTMData("DtmName", string.Empty));
                        Console.WriteLine(dtm.GetDTMData("ActiveXViewDefinition", function));
                        break;
                    default:
                        Console.WriteLine("unknown step {0}", step);
                        result = 2;
                        break;
                }
            }

            SaveDataset(dtm, dataFile);
            dtm.PrepareToRelease();
            dtm.ReleaseDtm();
            return result;
        }

        /// <summary>
        /// Creates the DTM of the series, hands it the container, its dataset (loaded from the data
        /// file when there is one, else new) and the channel to the transmitter.
        /// </summary>
        public static GenericDeviceDTM2 Start(string series, string deviceFile, string dataFile, string dtmName, FrameContainer container)
        {
            string appDir = AppDomain.CurrentDomain.BaseDirectory;
            GenericDeviceDTM2 dtm = CreateDtm(appDir, string.Format("ZENDAZO.DTM{0}.BO.V1", series));
            container.SaveHandler = () => SaveDataset(dtm, dataFile);
            IDtm dtmInterface = dtm;
            dtmInterface.Environment("Frame", container);
            dtm.Config(FDTUserLevel.Maintenance);
            bool loaded = dataFile != null && File.Exists(dataFile) ? dtm.Load(File.ReadAllText(dataFile)) : dtm.InitNew(dtmName);
            Console.WriteLine("dataset: {0}", loaded ? "ready" : "failed");
            container.Transmitter = SimulatedTransmitter.Load(deviceFile ?? Path.Combine(appDir, "Device" + series + ".xml"));
            dtm.SetCommunication(new TransmitterChannel(container.Transmitter));
            return dtm;
        }

        /// <summary>
        /// Creates the DTM business object whose class carries the ProgId, as the frame does.
        /// </summary>
        private static GenericDeviceDTM2 CreateDtm(string appDir, string progId)
        {
            Type type = FindProgId(appDir, progId);
            if (type == null)
                throw new InvalidOperationException("No DTM with ProgId " + progId);
            return (GenericDeviceDTM2)Activator.CreateInstance(type);
        }

        private static Type FindProgId(string appDir, string progId)
        {
            foreach (string file in Directory.GetFiles(appDir, "DTM*.dll"))
            {
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    // The WPF views can't be loaded here (no WPF under Mono); the other types can.
                    types = ex.Types.Where(T => T != null).ToArray();
                }
                Type type = types.FirstOrDefault(T => T.GetCustomAttributes(typeof(ProgIdAttribute), false)
                    .Cast<ProgIdAttribute>().Any(A => A.Value == progId));
                if (type != null)
                    return type;
            }
            return null;
        }

        private static void SaveDataset(GenericDeviceDTM2 dtm, string dataFile)
        {
            if (dataFile != null)
                File.WriteAllText(dataFile, dtm.Save());
        }

        /// <summary>
        /// Reads from the transmitter when online, else from the dataset.
        /// </summary>
        public static int Read(GenericDeviceDTM2 dtm, bool online, List<string> names, out ItemValueResultCollection values)
        {
            ItemCollection items = new ItemCollection();
            foreach (string name in names)
                items.Add(new Item(name));
            string results, diagnostics;
            int status = dtm.Read(Context(online), Serializer<ItemCollection>.Serialize(items), out results, out diagnostics);
            values = string.IsNullOrEmpty(results) ? new ItemValueResultCollection() : Serializer<ItemValueResultCollection>.Deserialize(results);
            foreach (ItemValueResult value in values)
                Console.WriteLine("{0} = {1} ({2})", value.Name, value.Value, value.StatusCode == null ? "-" : value.StatusCode.Code.ToString());
            return status == 0 ? 0 : 1;
        }

        /// <summary>
        /// Writes to the transmitter when online, else to the dataset.
        /// </summary>
        public static int Write(GenericDeviceDTM2 dtm, bool online, List<string> assignments)
        {
            ItemValueCollection items = new ItemValueCollection();
            foreach (string assignment in assignments)
            {
                int split = assignment.IndexOf('=');
                items.Add(new ItemValue(assignment.Substring(0, split), assignment.Substring(split + 1)));
            }
            string results, diagnostics;
            int status = dtm.Write(Context(online), Serializer<ItemValueCollection>.Serialize(items), out results, out diagnostics);
            Console.WriteLine("write: {0}", status == 0 ? "good" : "status " + status);
            return status == 0 ? 0 : 1;
        }

        /// <summary>
        /// Does what the DTM's user interface does when the user applies values (the interface
        /// can't run here): writes them inside an audit sequence and hands the changed variables,
        /// old and new value, to the series' UI device, which builds the VariableAuditTrail entry
        /// and passes it to the DTM, which passes it on to the frame.
        /// </summary>
        public static int Audit(GenericDeviceDTM2 dtm, bool online, List<string> assignments)
        {
            ItemValueResultCollection before;
            Read(dtm, online, assignments.Select(A => A.Substring(0, A.IndexOf('='))).ToList(), out before);
            dtm.StartAuditSequence();
            int result = Write(dtm, online, assignments);
            if (result == 0)
                BuildUIDevice(dtm).LogAuditTrailVaraibleEvents(before.Select((value, index) =>
                    new VariableAuditTrailData(value.Name, assignments[index].Substring(assignments[index].IndexOf('=') + 1), value.Value ?? string.Empty)).ToList());
            dtm.EndAuditSequence();
            return result;
        }

        /// <summary>
        /// The series' UI device, built as ActivexBase.BuildDevice builds it (the DTM's package, the
        /// registry's definition of the DTM's device and the client device type it names) and given
        /// the DTM and the logger that writes through it, as the series' control gives them.
        /// </summary>
        private static IClientDevice BuildUIDevice(GenericDeviceDTM2 dtm)
        {
            Type dtmType = dtm.GetType();
            ILogger log = (ILogger)Activator.CreateInstance(dtmType.Assembly.GetType(dtmType.Namespace + "." + dtmType.Namespace + "Logger"), dtm);
            AssemblyPackageInformation packageInfo = (AssemblyPackageInformation)dtmType.GetMethod("GetPackageAssemblyInfo", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dtm, null);
            DPIPackage package = new DPIPackage(packageInfo, log);
            package.Load();
            TypeLoader loader = new TypeLoader(package, log);
            SOLRELIOContainer container = new SOLRELIOContainer(log);
            container.RegisterInstanceWithLifetimeManager<IDPIContainer>(container);
            container.RegisterInstanceWithLifetimeManager<IDPIPackage>(package);
            container.RegisterInstanceWithLifetimeManager<ITypeLoader>(loader);
            container.RegisterInstanceWithLifetimeManager<ILogger>(log);
            DeviceRegistry registry = container.Resolve<DeviceRegistry>();
            registry.Load();
            DeviceDefinition definition = registry.GetDeviceDefinition(dtm.GetDTMData("DtmName", string.Empty));
            container.RegisterInstance<DeviceDefinition>(definition);
            container.RegisterTypeWithLifetimeManager(typeof(IClientDevice), loader.LoadType(definition.ClientDeviceDefinition.Type));
            IClientDevice device = container.Resolve<IClientDevice>();
            device.GetType().GetProperty("DtmBO").SetValue(device, dtm);
            return device;
        }

        private static string Context(bool online)
        {
            return Serializer<OperationContext>.Serialize(new OperationContext { OperationMode = online ? OperationMode.Online : OperationMode.Offline });
        }
    }
}
