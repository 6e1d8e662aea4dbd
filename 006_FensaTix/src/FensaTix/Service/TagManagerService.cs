

/*
 * Declares operations on tags, tagged entities, devices and sites as parameterless methods
 * returning void. Every body is empty, so each call returns at once with no effect, and the class
 * keeps no state.
 */
namespace FensaTix.Service
{
    public class TagManagerService
    {
        public void CreateTag() { 
            
        }

        public void UpdateTag() { 
            
        }

        public void DeleteTag() { 
            
        }

        /// <summary>
        /// GetTags and GetTag return void, so callers receive no data from them.
        /// </summary>
        public void GetTags() { 
            
        }

        public void GetTag() { 
            
        }

        public void CreateTaggedEntity() { 
            
        }

        public void GetTaggedEntity() {

        }

        public void DeleteTaggedEntity() { 
            
        }

        public void TagEntity() { 
            
        }

        public void UntagEntity() { 
            
        }

        public void TagDevice() { 
            
        }

        public void UntagDevice() { 
            
        }

        public void TagSite() { 
            
        }

        public void UntagSite() { 
            
        }
    }
}
