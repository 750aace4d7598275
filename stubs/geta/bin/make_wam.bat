#!/bin/sh
# Stand-in for GETA's make_wam.bat, which these machines lack: builds the index that
# getasearch.bat reads from data/Radiology/source.csv (Shift_JIS), whose header line
# "#1,1,1,0,..." flags with 1 each searched word column. Mono drops the backslashes of the
# bin folder given as the argument, so the folders are found from this file's own place.
cd "$(dirname "$0")/../data/Radiology" || exit 1
iconv -f CP932 -t UTF-8 source.csv | tr -d '\r' | awk -F, '
NR == 1 { sub(/^#/, ""); for (i = 1; i <= NF; i++) searched[i] = ($i == 1); next }
{
	text = ""
	words = ""
	for (i = 1; i <= 10; i++) {
		if (searched[i]) text = text "\034" $i
		words = words "\t" $i
	}
	# number (the row in source.csv), searched text, word1 ... word10
	print NR - 1 "\t" text "\034" words
}' > index.tmp && mv index.tmp index.tsv
