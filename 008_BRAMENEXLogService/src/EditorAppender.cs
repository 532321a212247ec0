/*
 * Formats log events as Unity rich-text strings and writes them to the Unity console. Each Append
 * overload picks a layout and a console method from the event's level. Overloads that take a
 * caller Type label the line with that type's name, and the others use the event's SourceType.
 * Overloads with a source argument drop it and forward to the shorter form. Those with an
 * exception log its Message as a separate console error after the main line.
 */
using System;
using System.Text;
using UnityEngine;

namespace BRAMENEX.LogService
{
    public class EditorAppender : IAppender
    {
        /// <summary>
        /// The opening color tags are built once in the constructor, and each use closes them with
        /// &lt;/color&gt;.
        /// </summary>
        private readonly string SourceTypeLogPrefix;
        private readonly string LevelLogPrefix;
        private readonly string InitializationLogPrefix;

        public EditorAppender()
        {
            const string sourceTypeColor = "cyan"; 
            const string levelColor = "white"; 
            // Hex color in Unity's rich-text syntax, used for the initialization label.
            const string initializationColor = "#FF6400"; 
        
            SourceTypeLogPrefix = "<color=" + sourceTypeColor + ">"; 
            LevelLogPrefix = "<color=" + levelColor + ">"; 
            InitializationLogPrefix = "<color=" + initializationColor + ">";
        }
    
        /// <summary>
        /// Test events get the test layout, Error and above go out as console errors, Warn and above
        /// as warnings, the rest as plain logs.
        /// </summary>
        public void Append<TMessage>(LogEvent @event, TMessage message)
        {
            // Test is checked first because its value, 120000, is also at or above Error. The ==
            // match is by value, so Emergency and log5:DEBUG get the test layout too. Source and
            // Exception, valued int.MaxValue, fall through to LogError.
            if (@event.Level == LogLevel.Test) Debug.Log(PrintedTestLog(@event, message));
            else if (@event.Level >= LogLevel.Error) Debug.LogError(PrintedErrorLog(@event, message));
            else if (@event.Level >= LogLevel.Warn) Debug.LogWarning(PrintedWarnLog(@event, message));
            else Debug.Log(PrintedLog(@event, message));
        }

        /// <summary>
        /// Uses the same level routing as the generic overload, but every layout labels the line
        /// with callerType.Name instead of the event's SourceType.
        /// </summary>
        public void Append(Type callerType, LogEvent @event, object message)
        {
            if (@event.Level == LogLevel.Test) Debug.Log(PrintedTestLog(@event, message, callerType));
            else if (@event.Level >= LogLevel.Error) Debug.LogError(PrintedErrorLog(@event, message, callerType));
            else if (@event.Level >= LogLevel.Warn) Debug.LogWarning(PrintedWarnLog(@event, message, callerType));
            else Debug.Log(PrintedLog(@event, message, callerType));
        }

        /// <summary>
        /// The source value is not printed; the call is forwarded to the two-argument overload.
        /// </summary>
        public void Append<TMessage, TSource>(LogEvent @event, TMessage message, TSource source)
        {
            Append(@event, message);
        }

        public void Append<TMessage, TSource>(LogEvent @event, TMessage message, TSource source, Exception exception)
        {
            Append(@event, message, source);
            // Only the exception's Message is written, as a second console entry, so no stack
            // trace appears in this output.
            if (exception != null)
            {
                Debug.LogError(exception.Message);
            }
        }
        
        /// <summary>
        /// Non-generic counterpart: prints the line with the caller's name, then the exception
        /// message if there is one.
        /// </summary>
        public void Append(Type callerType, LogEvent @event, object message, object source, Exception exception)
        {
            Append(callerType, @event, message, source);
            
            if (exception != null)
            {
                Debug.LogError(exception.Message);
            }
        }

        /// <summary>
        /// Reached from the five-argument overload. It drops source and prints through the
        /// three-argument form.
        /// </summary>
        public void Append(Type callerType, LogEvent @event, object message, object source)
        {
            Append(callerType, @event, message);
        }

        /// <summary>
        /// Layout for levels below Warn: a colored level label, then the source type name in
        /// brackets, then the message. Example: a Debug event from Logger prints
        /// "&lt;color=white&gt;[DEBUG]&lt;/color&gt; &lt;color=cyan&gt;[Logger]&lt;/color&gt;:
        /// text", because LogLevel.ToString wraps the name in brackets.
        /// </summary>
        private string PrintedLog<TMessage>(LogEvent @event, TMessage message)
        {
            var builder = new StringBuilder();

            // GameplayInfo and Event share the value 40000, so both show green. Initialization and
            // EVENT SUBSCRIBE share 30000, so both get the orange prefix.
            if (@event.Level == LogLevel.GameplayInfo) builder.Append($"<color=green>{@event.Level}</color> "); 
            else if (@event.Level == LogLevel.UserAction) builder.Append($"<color=magenta>{@event.Level}</color> "); 
            else if (@event.Level == LogLevel.Initialization) builder.Append($"{InitializationLogPrefix}{@event.Level}</color> "); 
            else builder.Append($"{LevelLogPrefix}{@event.Level}</color> "); 
            
            builder.Append(SourceTypeLogPrefix + "[" + @event.SourceType.Name + "]</color>: "); 
            // The message is appended as an object, so its ToString supplies the text and a null
            // message adds nothing.
            builder.Append(message);

            return builder.ToString();
        }
        
        private string PrintedLog(LogEvent @event, object message, Type callerType)
        {
            var builder = new StringBuilder();

            if (@event.Level == LogLevel.GameplayInfo) builder.Append($"<color=green>{@event.Level}</color> "); 
            else if (@event.Level == LogLevel.UserAction) builder.Append($"<color=magenta>{@event.Level}</color> "); 
            else if (@event.Level == LogLevel.Initialization) builder.Append($"{InitializationLogPrefix}{@event.Level}</color> "); 
            else builder.Append($"{LevelLogPrefix}{@event.Level}</color> "); 
            
            builder.Append(SourceTypeLogPrefix + "[" + callerType.Name + "]</color>: "); 
            builder.Append(message);

            return builder.ToString();
        }

        /// <summary>
        /// Error layout: the red span covers both the level and the time of day from the event's
        /// TimeStamp. ToLongTimeString formats that time under the current culture.
        /// </summary>
        private string PrintedErrorLog<TMessage>(LogEvent @event, TMessage message)
        {
            var builder = new StringBuilder();
            
            builder.Append($"<color=red>{@event.Level} ");
            builder.Append("[" + @event.TimeStamp.ToLongTimeString() + "]</color> ");
            builder.Append(SourceTypeLogPrefix + "[" + @event.SourceType.Name + "]</color>: ");
            builder.Append(message);

            return builder.ToString();
        }

        private string PrintedErrorLog<TMessage>(LogEvent @event, TMessage message, Type callerType)
        {
            var builder = new StringBuilder();
            
            builder.Append($"<color=red>{@event.Level} ");
            builder.Append("[" + @event.TimeStamp.ToLongTimeString() + "]</color> ");
            builder.Append(SourceTypeLogPrefix + "[" + callerType.Name + "]</color>: ");
            builder.Append(message);

            return builder.ToString();
        }

        /// <summary>
        /// Same layout as the error one but in yellow, used for levels from Warn up to Error.
        /// </summary>
        private string PrintedWarnLog<TMessage>(LogEvent @event, TMessage message)
        {
            var builder = new StringBuilder();
            
            builder.Append($"<color=yellow>{@event.Level} ");
            builder.Append("[" + @event.TimeStamp.ToLongTimeString() + "]</color> ");
            builder.Append(SourceTypeLogPrefix + "[" + @event.SourceType.Name + "]</color>: ");
            builder.Append(message);

            return builder.ToString();
        }

        private string PrintedWarnLog<TMessage>(LogEvent @event, TMessage message, Type callerType)
        {
            var builder = new StringBuilder();
            
            builder.Append($"<color=yellow>{@event.Level} ");
            builder.Append("[" + @event.TimeStamp.ToLongTimeString() + "]</color> ");
            builder.Append(SourceTypeLogPrefix + "[" + callerType.Name + "]</color>: ");
            builder.Append(message);

            return builder.ToString();
        }

        /// <summary>
        /// Test layout: a fixed yellow [TEST] tag replaces the level name, and no timestamp is
        /// printed.
        /// </summary>
        private string PrintedTestLog<TMessage>(LogEvent @event, TMessage message)
        {
            var builder = new StringBuilder();
            builder.Append("<color=yellow>[TEST]</color> ");
            builder.Append(SourceTypeLogPrefix + "[" + @event.SourceType.Name + "]</color>: ");
            builder.Append(message);

            return builder.ToString();
        }

        private string PrintedTestLog(LogEvent @event, object message, Type callerType)
        {
            var builder = new StringBuilder();
            builder.Append("<color=yellow>[TEST]</color> ");
            builder.Append(SourceTypeLogPrefix + "[" + callerType.Name + "]</color>: ");
            builder.Append(message);

            return builder.ToString();
        }
    }
}
