/*
 * Reads a state's position and size from the x, y, width and height attributes of a Geometry
 * element nested under Data and GenericNode, and builds a standalone Geometry element back from a
 * StateMetaData. A missing element or attribute at any level reads as 0. Writing casts each value
 * to int, so a position of 12.7 is written as "12" and reads back as 12.
 */
using System.Globalization;
using System.Xml.Linq;
using LORNEREX.Runtime.StateMachine.FsmConvertor;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper
{
    public static class StateMetaDataParseHelper
    {
        public static StateMetaData Parse(XElement element, XmlNames xmlNames)
        {
            // Each null-conditional step gives null if that child is absent, and GetAttributeValue
            // then returns 0 for all four values.
            XElement geometryElement = element?.Element(xmlNames.Data)
                ?.Element(xmlNames.GenericNode)
                ?.Element(xmlNames.Geometry);

            float positionX = GetAttributeValue(geometryElement, "x");
            float positionY = GetAttributeValue(geometryElement, "y");
            
            float sizeX = GetAttributeValue(geometryElement, "width");
            float sizeY = GetAttributeValue(geometryElement, "height");
            
            var position = new Vector2(positionX, positionY);
            var size = new Vector2(sizeX, sizeY);

            return new StateMetaData(position, size);
        }

        private static float GetAttributeValue(XElement element, string parameterName)
        {
            string parameterValue = element?.Attribute(parameterName)?.Value;

            if (parameterValue == null)
                return 0;
            
            // Only a sign and a decimal point are accepted, in invariant culture: "-3.5" parses,
            // but "1,5", "1e3" or thousands separators fail and fall through to 0.
            if (float.TryParse(parameterValue, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                    CultureInfo.InvariantCulture, out float result))
                return result;

            return 0;
        }

        public static XElement Convert(StateMetaData metaData, XmlNames xmlNames)
        {
            var element = new XElement(xmlNames.Geometry);

            // The int cast truncates toward zero, so -2.9 is written as -2.
            element.SetAttributeValue("x", (int)metaData.Position.x);
            element.SetAttributeValue("y", (int)metaData.Position.y);

            element.SetAttributeValue("width", (int)metaData.Size.x);
            element.SetAttributeValue("height", (int)metaData.Size.y);

            return element;
        }
    }
}
