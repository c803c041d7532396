/*
 * Union-find node: each node points to a parent and a root points to itself. Sets are merged by
 * rank so the trees stay shallow.
 */
namespace DisjointSet {
    public class Node {
        private Node parent;
        private int rank;

        public Node() {
            parent = this;
            rank = 0;
        }

        public Node GetRootOfSetRecursively() {
            if (parent == this) {
                return this;
            }

            // Path compression: each node on the path is repointed straight at the root.
            parent = parent.GetRootOfSetRecursively();
            return parent;
        }

        public void JoinSetsWith(Node otherNode) {
            Node root = GetRootOfSetRecursively();
            Node otherRoot = otherNode.GetRootOfSetRecursively();

            if (root == otherRoot) {                
                return;
            }

            if (root.rank < otherRoot.rank) {
                root.parent = otherRoot;
            } else if (otherRoot.rank < root.rank) {
                otherRoot.parent = root;
            } else {
                // With equal ranks, the merged tree grows one level taller.
                otherRoot.parent = root;
                root.rank++;
            }
        }
    }
}
