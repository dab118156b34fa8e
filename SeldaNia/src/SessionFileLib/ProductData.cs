using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using EnumExtensions;
using OzParameterLib;
using SelsaLin;

namespace SessionFileLib
{
    using ValidBusses = List<OzCommTypes>;
    using ValidProtocols = List<OzProtocolTypes>;


    /// <summary>
    /// Obtain unique Product Ids from Lorrario.
    /// </summary>
    public enum OzProductIdsEnum
    {   
        /// <summary>
        /// Error Condition - Value should never be seen in a data file.
        /// </summary>
        [EnumDescription("Error - No Product Type")]
        NONE = 0x00000000,

        /// <summary>
        /// Prodcut Id for the TwinDrive Bus flash Parameter file.
        /// </summary>
        [EnumDescription("Evsavik TwinDrive Controller")]
        EVSAVIK_BUS = 0x00000001,

        /// <summary>
        /// Prodcut Id for the TwinDrive test Stand flash Parameter file.
        /// </summary>
        [EnumDescription("Evsavik Twindrive Test Stand")]
        EVSAVIK_TESTSTAND = 0x00000002,

        /// <summary>
        /// AC Volts/Hertz Controller
        /// </summary>
        [EnumDescription("Lorrario AC Motor Volts/Hertz Controller")]
        LORRARIO_AC_MOTOR_VHZ = 0x00000010,

        /// <summary>
        /// AC Field Oriented Controller
        /// </summary>
        [EnumDescription("Lorrario AC Motor Field Oriented Controller")]
        LORRARIO_AC_MOTOR_FOC = 0x00000011,

        /// <summary>
        /// Motor Controller.
        /// </summary>
        [EnumDescription("Lorrario Motor Controller")]
        LORRARIO_DC_MOTOR_FOC = 0x00000020,

        /// <summary>
        /// Active Front End rectifier.
        /// </summary>
        [EnumDescription("Lorrario Active Front End Controller")]
        LORRARIO_AFE = 0x00000030,

        /// <summary>
        /// Grid Tie Inverter controller.
        /// </summary>
        [EnumDescription("Lorrario Grid Tie Inverter Controller")]
        LORRARIO_GRIDTIE = 0x00000040,

        /// <summary>
        /// DC to DC Converter controller.
        /// </summary>
        [EnumDescription("Lorrario DC to DC Converter")]
        LORRARIO_DC_DC_CONVERTER = 0x00000050
    }

    /// <summary>
    /// Product Data that Lorrario software needs to know about to work with a
    /// CM-Series device.
    /// </summary>
    public struct ProductData
    {
        #region Attributes

        /// <summary>
        /// Type of device - Lorrario Assigned Product Code
        /// </summary>
        public OzProductIds Type;

        /// <summary>
        /// Name of Device.
        /// </summary>
        public string Name;

        /// <summary>
        /// Description of the Device.
        /// </summary>
        public string Description;

        /// <summary>
        /// Default Session File Name - Used to initialize available parameter groupings.
        /// </summary>
        public string SessionFile;

        /// <summary>
        /// List of valid connection to USB bus.
        /// </summary>
        public ValidBusses ValidBusses;

        /// <summary>
        /// List of Valid Communication Protocols to use with this device.
        /// </summary>
        public ValidProtocols ValidProtocols;

        #endregion
    }
}
