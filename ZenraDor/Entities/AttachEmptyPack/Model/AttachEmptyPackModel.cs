/*
 * Binding model for one AttachEmptyPackEntity plus two gradient colors; each settable property
 * raises a change notification only when its value really changes. Post-it visibility and the code
 * margin are not stored but computed on every read from Entity.PostIt, so they follow whichever
 * entity is current.
 */
using System;
using Xamarin.Forms;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.AttachEmptyPack.Entity;
using System.Runtime.Serialization;

namespace ZenraDor.Entities.AttachEmptyPack.Model
{
    public class AttachEmptyPackModel : BaseModel
    {
        #region Members

        private AttachEmptyPackEntity entity;
        private Color startGradientBckcolor;
        private Color endGradientBckcolor;
        private bool isPostItVisible;

        #endregion Members

        #region Ctors

        public AttachEmptyPackModel() : base()
        {
            // Creating the entity here lets a fresh model answer IsPostItVisible without a prior
            // Entity assignment.
            entity = new AttachEmptyPackEntity();
        }

        #endregion Ctors

        #region Properties

        [DataMember]
        public AttachEmptyPackEntity Entity
        {
            get { return entity; }
            set
            {
                if (entity != value)
                {
                    entity = value;

                    OnPropertyChanged("Entity");
                }
            }
        }

        [DataMember]
        public Color StartGradientBckcolor
        {
            get { return startGradientBckcolor; }
            set
            {
                if (startGradientBckcolor != value)
                {
                    startGradientBckcolor = value;

                    OnPropertyChanged("StartGradientBckcolor");                                                            
                }
            }
        }

        [DataMember]
        public Color EndGradientBckcolor
        {
            get { return endGradientBckcolor; }
            set
            {
                if (endGradientBckcolor != value)
                {
                    endGradientBckcolor = value;

                    OnPropertyChanged("EndGradientBckcolor");                                                                                    
                }
            }
        }

        [DataMember]
        public bool IsPostItVisible
        {
            get
            {
                // Any non-empty PostIt counts as visible; null and "" both give false. No change
                // is raised for this property, so bound views see a new value only when they read
                // it again.
                return !String.IsNullOrEmpty(Entity.PostIt);
            }            
        }

        [DataMember]
        public Thickness CodePosteMargin
        {
            get
            {
                if(IsPostItVisible == false)
                {
                    // Thickness takes left, top, right, bottom, so with no post-it the right
                    // margin is -50 and the element reaches 50 units past its right edge; with a
                    // post-it every margin is 0.
                    return new Thickness(0, 0, -50, 0);
                }

                return new Thickness(0, 0, 0, 0); ;
            }
            
        }

        #endregion Properties
    }
}
