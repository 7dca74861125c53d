using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Utility
{
    /// <summary>
    /// Mono's WinForms bindings follow a data source's "&lt;Property&gt;Changed" events only, not
    /// INotifyPropertyChanged. For the classes that carry this provider, each property without such an
    /// event gets one, raised by PropertyChanged for that property (or for all). Mono's formatting bindings
    /// also convert through the value type's converter only: a binding that hooks such an event formats and
    /// parses through the property's own converter (e.g. BoolInverter), as .NET's do.
    /// </summary>
    public class PropertyChangedEventsProvider : TypeDescriptionProvider
    {
        public PropertyChangedEventsProvider()
            : base(TypeDescriptor.GetProvider(typeof(object)))
        {
        }

        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            return new Descriptor(base.GetTypeDescriptor(objectType, instance));
        }

        class Descriptor : CustomTypeDescriptor
        {
            public Descriptor(ICustomTypeDescriptor parent) : base(parent)
            {
            }

            public override EventDescriptorCollection GetEvents()
            {
                return AddChangedEvents(base.GetEvents());
            }

            public override EventDescriptorCollection GetEvents(Attribute[] attributes)
            {
                return AddChangedEvents(base.GetEvents(attributes));
            }

            EventDescriptorCollection AddChangedEvents(EventDescriptorCollection events)
            {
                List<EventDescriptor> list = events.Cast<EventDescriptor>().ToList();
                foreach (PropertyDescriptor property in GetProperties())
                    if (events.Find(property.Name + "Changed", false) == null)
                        list.Add(new ChangedEvent(property));
                return new EventDescriptorCollection(list.ToArray(), true);
            }
        }

        class ChangedEvent : EventDescriptor
        {
            [ThreadStatic]
            static HashSet<Binding> pushingBindings;
            static HashSet<Binding> pushing { get { return pushingBindings ?? (pushingBindings = new HashSet<Binding>()); } }
            static readonly ConditionalWeakTable<Binding, object> convertingBindings = new ConditionalWeakTable<Binding, object>();
            readonly PropertyDescriptor property;
            readonly Dictionary<Tuple<object, Delegate>, PropertyChangedEventHandler> handlers = new Dictionary<Tuple<object, Delegate>, PropertyChangedEventHandler>();

            public ChangedEvent(PropertyDescriptor property) : base(property.Name + "Changed", null)
            {
                this.property = property;
            }

            public override Type ComponentType { get { return property.ComponentType; } }

            public override Type EventType { get { return typeof(EventHandler); } }

            public override bool IsMulticast { get { return true; } }

            public override void AddEventHandler(object component, Delegate value)
            {
                INotifyPropertyChanged source = component as INotifyPropertyChanged;
                if (source == null)
                    return;
                Binding binding = value.Target as Binding;
                PropertyChangedEventHandler handler = (sender, e) =>
                {
                    // Mono's Binding never leaves its source: one removed from its component's bindings is let go here.
                    if (binding != null && binding.BindableComponent != null && !binding.BindableComponent.DataBindings.Cast<Binding>().Contains(binding))
                    {
                        RemoveEventHandler(component, value);
                        return;
                    }
                    // As .NET's binding manager, a change of one property pushes all bindings of the source.
                    if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != property.Name && (binding == null || binding.DataSource != component))
                        return;
                    // As .NET's, a binding does not write the control's value back while it pushes the source's value into it.
                    if (binding == null)
                        ((EventHandler)value)(sender, EventArgs.Empty);
                    else if (binding.DataSource != component)
                    {
                        if (!pushing.Contains(binding))
                            ((EventHandler)value)(sender, EventArgs.Empty);
                    }
                    else if (pushing.Add(binding))
                    {
                        try { ((EventHandler)value)(sender, EventArgs.Empty); }
                        finally { pushing.Remove(binding); }
                    }
                };
                lock (handlers)
                    handlers[Tuple.Create(component, value)] = handler;
                source.PropertyChanged += handler;
                // Mono's Binding also keeps writing its control's changes into the source: a removed one writes no more.
                if (binding != null && binding.BindableComponent != null)
                    binding.BindableComponent.DataBindings.CollectionChanged += (sender, e) =>
                    {
                        if (!binding.BindableComponent.DataBindings.Cast<Binding>().Contains(binding))
                            binding.DataSourceUpdateMode = DataSourceUpdateMode.Never;
                    };
                TypeConverter converter = property.Converter;
                if (binding != null && binding.FormattingEnabled && converter.GetType() != TypeDescriptor.GetConverter(property.PropertyType).GetType())
                {
                    object added;
                    lock (convertingBindings)
                    {
                        if (convertingBindings.TryGetValue(binding, out added))
                            return;
                        convertingBindings.Add(binding, converter);
                    }
                    binding.Format += (sender, e) =>
                    {
                        if (e.Value != null && converter.CanConvertTo(e.DesiredType))
                            e.Value = converter.ConvertTo(e.Value, e.DesiredType);
                    };
                    binding.Parse += (sender, e) =>
                    {
                        if (e.Value != null && converter.CanConvertFrom(e.Value.GetType()))
                            e.Value = converter.ConvertFrom(e.Value);
                    };
                }
            }

            public override void RemoveEventHandler(object component, Delegate value)
            {
                PropertyChangedEventHandler handler;
                lock (handlers)
                {
                    if (!handlers.TryGetValue(Tuple.Create(component, value), out handler))
                        return;
                    handlers.Remove(Tuple.Create(component, value));
                }
                ((INotifyPropertyChanged)component).PropertyChanged -= handler;
            }
        }
    }
}
